/*
 * Empty virtual hooks for loading and game start that subclasses override; both coroutine hooks
 * finish at once by default.
 */
using System.Collections;

public class GameBaseElement
{
    public virtual void OnPreLoad() { }
    public virtual IEnumerator OnPreProcessLoad() { yield break; }
    public virtual void OnPostLoad() { }
    public virtual IEnumerator OnPostProcessLoad() { yield break; }
    public virtual void LoadLevel() { }
    public virtual void StartGame() { }
}
