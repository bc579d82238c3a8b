/*
 * Registers one RuneGame_Normal and one RuneGame_AT, each initialized with the game and stored by
 * type. GetCurrentMode returns the one whose battleEnum matches the level's mode, or null when
 * none does.
 */
using System;
using System.Collections.Generic;

public class RuneGameLogic
{
	public ContainerList<RuneBase> Container => container;

	private ContainerList<RuneBase> container = new ContainerList<RuneBase>();

	public RuneGameLogic(RuneGame _game)
	{
		Add<RuneGame_Normal>(_game);
		Add<RuneGame_AT>(_game);
	}

	private void Add<T>(RuneGame _game) where T : RuneBase, new()
	{
		container.Add<T>();
		container.Get<T>().Initialize(_game);
	}

	public T Get<T>() where T : RuneBase
	{
		return container.Get<T>();
	}

	public RuneBase GetCurrentMode()
	{
		foreach (KeyValuePair<Type, RuneBase> item in container)
		{
			if (item.Value.battleEnum == MainSystem.level.mode)
			{
				return item.Value;
			}
		}
		return null;
	}
}
