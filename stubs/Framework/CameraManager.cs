// Stand-in for the studio framework's CameraManager: hands out the scene's main camera.
using UnityEngine;

public class CameraManager : ManagerSingleton<CameraManager>
{
    public Camera MainCamera
    {
        get { return Camera.main; }
    }
}
