/*
 * Generic base that gives one MonoBehaviour of type T a static instance that lives across scenes.
 * Install finds or creates it and marks it DontDestroyOnLoad. Awake registers the instance and
 * OnDestroy clears it, and wasCreate reports whether one is currently set.
 */
using UnityEngine;

public abstract class SingletonHideInstance<T> : MonoBehaviour where T : MonoBehaviour
{
  protected static T instance;

  public static bool wasCreate => (Object) SingletonHideInstance<T>.instance != (Object) null;

  /// <summary>
  /// Install first keeps an instance already set, then searches the loaded scenes, and only then
  /// creates a GameObject with T attached. A found instance is renamed so it gets the same name as
  /// a created one.
  /// </summary>
  public static void Install()
  {
    string name = $"{typeof (T).ToString()} (Don't Destroy)";
    if ((Object) SingletonHideInstance<T>.instance == (Object) null)
      SingletonHideInstance<T>.instance = Object.FindObjectOfType<T>();
    if ((Object) SingletonHideInstance<T>.instance == (Object) null)
    {
      SingletonHideInstance<T>.instance = new GameObject(name, new System.Type[1]
      {
        typeof (T)
      }).GetComponent<T>();
    }
    else
    {
      ((Component) SingletonHideInstance<T>.instance).gameObject.name = name;
    }
    Object.DontDestroyOnLoad((Object) ((Component) SingletonHideInstance<T>.instance).gameObject);
  }

  /// <summary>
  /// The "as T" cast gives null if the subclass is not T, which leaves wasCreate false.
  /// </summary>
  protected virtual void Awake() => SingletonHideInstance<T>.instance = (object) this as T;

  protected virtual void OnDestroy() => SingletonHideInstance<T>.instance = default (T);
}
