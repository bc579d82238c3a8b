// Stand-in for the Singular analytics SDK: records nothing and sends nothing.
using UnityEngine;

public class SingularSDK : MonoBehaviour
{
    public static void InitializeSingularSDK() { }
    public static void Event(string name, params object[] args) { }
    public static void Revenue(string currency, double amount, string productSKU, string productName, string productCategory, int productQuantity, double productPrice) { }
}
