/*
 * Relays each frame's TimerManager.deltaTime to anything subscribed to onUpdate.
 */
using System;

//---------------------------------------------------------------------------=
// description : 유니티 플러그인(서드파티) 프로세스/프로토콜/데이터.
//---------------------------------------------------------------------------=
public class Plugins : SingletonHideInstance<Plugins>
{
    /// <summary>
    /// The empty delegate lets Update invoke it without a null check.
    /// </summary>
    public static Action<float> onUpdate = delegate { };

    public Plugins()
    {
    }

    void Update()
    {
        onUpdate(TimerManager.deltaTime);
    }
}
