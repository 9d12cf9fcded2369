// Stand-in for Cinemachine's virtual camera: in LateUpdate the main camera's x and y follow Follow.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;

        void LateUpdate()
        {
            Camera main = Camera.main;
            if (Follow == null || main == null) return;
            main.transform.position = new Vector3(Follow.position.x, Follow.position.y, main.transform.position.z);
        }
    }
}
