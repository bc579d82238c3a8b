/*
 * Base for rune game mode handlers. Initialize stores the RuneGame, and the virtual hooks do
 * nothing by default.
 */
using UnityEngine;

public class RuneBase
{
    public BattleEnum battleEnum = BattleEnum.Off_None;
    protected RuneGame game;

    public virtual void Initialize(RuneGame _game)
    {
        game = _game;
    }

    public virtual void GameOverDetail() { }
    public virtual void UpdateUI() { }
}
