/*
 * Holds a container of game elements, registers two element types in the constructor, and passes
 * typed lookups through Get to the container.
 */
using UnityEngine;

public class GameElementSystem
{
    private ContainerList<GameBaseElement> container;
    #region PROPERTY
    public ContainerList<GameBaseElement> Container { get { return container; } }
    #endregion

    public GameElementSystem()
    {
        container = new ContainerList<GameBaseElement>();

        container.Add<PVERemovedLeaderElement>();
        container.Add<PVEManyLeaderAiElement>();
    }

    public T Get<T>() where T : GameBaseElement
    {
        // The lookup is delegated to ContainerList.Get with the same type argument.
        return container.Get<T>();
    }
}
