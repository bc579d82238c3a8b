/*
 * Training-mode lobby scene. Start finishes base setup and waits for the loading fade to clear.
 * Its buttons start system coroutines that fade out and load the PvE chapter list, the deck editor
 * or the main lobby.
 */
using System.Collections;
using TordeVia;
using UnityEngine;

public class TrainingModeLobby : SceneUIRoot
{
    protected override IEnumerator Start()
    {
        MainSystem.ShowBackground(false, false);

        // Base setup must finish before any fade-out starts.
        yield return StartCoroutine(base.Start());

        if (Loading.IsVisibleFade)
        {
            SWCoroutine coroPlayLoadingFadeOut = Loading.FadeOutTransition();
            while (!coroPlayLoadingFadeOut.IsDone)
                yield return null;
        }

        // This covers a fade that some other coroutine is already running.
        while (Loading.IsVisibleFade)
            yield return null;
    }

    /// <summary>
    /// Back navigation goes to the main lobby.
    /// </summary>
    public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
    {
        yield return MainSystem.RunSystemCoroutine(NextLoadLobby());
    }


    public void OnTrainingPvE()
    {
        MainSystem.RunSystemCoroutine(NextLoadTraining(SceneEnum.TrainingPvEChapterList));
    }

    public void OnTraining1vs1()
    {
        MainSystem.RunSystemCoroutine(NextLoadTraining(SceneEnum.TrainingDeckEdit));
    }

    public void OnLobby()
    {
        MainSystem.RunSystemCoroutine(NextLoadLobby());
    }

    IEnumerator NextLoadTraining(SceneEnum mode)
    {
        // Camera events stay locked from the fade-in until the scene change coroutine ends,
        // because the scope is disposed only then.
        using (DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;
            BundleManager.UnloadBundle();

            yield return Loading.FadeInTransition();

            // The callback hides the main UI model as part of the level change.
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(mode,
                () => { MainSystem.ui.main.Model.Hide(); }));
        }
    }

    public IEnumerator NextLoadLobby()
    {
        BackButtonScope.Use = false;
        // The background is shown here before the lobby loads, undoing the hide done in Start.
        MainSystem.ShowBackground(true, false);

        yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
    }
}
