/// <summary>
/// Default rune mode, tagged Off_Rune. At game over it ends camera follow and disables the back
/// button.
/// </summary>
public class RuneGame_Normal : RuneBase
{
	public override void Initialize(RuneGame _game)
	{
		base.Initialize(_game);
		battleEnum = BattleEnum.Off_Rune;
	}

	public override void GameOverDetail()
	{
		FollowCamera.Active.OnEndGame();
		BackButtonScope.Use = false;
	}
}
