// Stand-in for Reporter (the in-game log viewer plug-in): no drawing (a renderer is not rebuilt).
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
