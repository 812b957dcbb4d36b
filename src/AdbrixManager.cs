/*
 * Initializes the IgaworksUnityPluginAOS plugin when this object awakes.
 */
using UnityEngine;

public class AdbrixManager : MonoBehaviour
{
    void Awake()
    {
        IgaworksUnityAOS.IgaworksUnityPluginAOS.InitPlugin();
    }

    void Start () {
    
    }
	
    void Update () {
    
    }
}
