using ObviNo.Geometry;
using UnityEngine;

namespace ObviNo.Minesweeper
{
    public class InputControl : MonoBehaviour
    {
        [SerializeField] private MineGlobe globe;

        private Camera camera;

        private int? m_LastTap = null;
        private float m_TapDelta;

        [SerializeField] private float doubleTap = .35f;

        private void Start()
        {
            camera = GetComponent<Camera>();
        }

        private void Update()
        {
            if(m_LastTap != null)
            {
                m_TapDelta += Time.deltaTime;
            }

#if UNITY_ANDROID
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                GameControl.Instance.UserInterface.DisplayQuit();
            }
#endif
        }

        public void Reveal(Vector2 position)
        {
            if (globe.State == MineGlobe.GlobeState.active || globe.State == MineGlobe.GlobeState.fresh)
            {
                int tile;
                if (IsTile(position, out tile))
                {
                    if (globe.GetTileState(tile) == MineTile.State.revealed)
                    {
                        if(m_LastTap == tile && m_LastTap != null && m_TapDelta <= doubleTap)
                        {
                            m_LastTap = null;
                            globe.RevealArea(tile);
                            GameControl.Instance.SaveGameState();
                        }
                        else
                        {
                            m_LastTap = tile;
                            m_TapDelta = 0;
                        }
                        
                    }
                    else if (GameControl.Instance.DoubleTapMode)
                    {
                        if(globe.GetTileState(tile) == MineTile.State.covered)
                        {
                            if (m_LastTap == tile && m_LastTap != null && m_TapDelta <= doubleTap)
                            {
                                m_LastTap = null;
                                globe.Reveal(tile);
                                GameControl.Instance.SaveGameState();
                            }
                            else
                            {
                                m_LastTap = tile;
                                m_TapDelta = 0;
                            }                        
                        }
                    }
                    else
                    {
                        m_LastTap = null;
                        globe.Reveal(tile);
                        GameControl.Instance.SaveGameState();
                    }
                }
            }
        }

        public void RevealArea(Vector2 position)
        {
            //No longer in use

            Debug.LogWarning("Depreciated: double tap feature is controled though reveal");

            if (globe.State == MineGlobe.GlobeState.active || globe.State == MineGlobe.GlobeState.fresh)
            {
                int tile;
                if (IsTile(position, out tile))
                {
                    globe.RevealArea(tile);
                    GameControl.Instance.SaveGameState();
                }
            }
        }

        public void Flag(Vector2 position)
        {
            int tile;
            if (globe.State == MineGlobe.GlobeState.active && IsTile(position, out tile))
            {
                globe.Flag(tile);
                GameControl.Instance.SaveGameState();
            }
        }

        private bool IsTile(Vector2 screenPosition, out int tile)
        {
            RaycastHit hit;
            Ray ray = camera.ScreenPointToRay(screenPosition);
            tile = -1;

            if (Physics.Raycast(ray, out hit, 10000f, 512))
            {
                switch (globe.TileShape)
                {
                    case TileGrid.Shape.square:
                        tile = Mathf.FloorToInt(hit.triangleIndex / 2f);
                        return true;
                    case TileGrid.Shape.triangle:
                        tile = hit.triangleIndex;
                        return true;
                    case TileGrid.Shape.hexagon:
                        if (hit.triangleIndex < 36)
                        {
                            tile = Mathf.FloorToInt(hit.triangleIndex / 3f);
                        }
                        else
                        {
                            tile = Mathf.FloorToInt((hit.triangleIndex - 36) / 4f) + 12;
                        }
                        return true;
                    default:
                        throw new System.Exception("Invalid Shape");
                }
            }
            return false;
        }

        public void Rotate(Vector2 deltaPosition)
        {
            if(!GameControl.Instance.TwoFingerMode)
            {
                Vector3 p = camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f + deltaPosition.x, Screen.height / 2f + deltaPosition.y, -this.camera.transform.position.z - globe.Scale));
                globe.transform.Rotate(Quaternion.FromToRotation(-Vector3.forward, p.normalized).eulerAngles, Space.World);
                if (globe.TileShape == TileGrid.Shape.square) Zoom(1f);
            }            
        }

        public void TwoFingerRotate(Vector2 deltaPosition)
        {
            if(GameControl.Instance.TwoFingerMode)
            {
                Vector3 p = camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f + deltaPosition.x, Screen.height / 2f + deltaPosition.y, -this.camera.transform.position.z - globe.Scale));
                globe.transform.Rotate(Quaternion.FromToRotation(-Vector3.forward, p.normalized).eulerAngles, Space.World);
                if (globe.TileShape == TileGrid.Shape.square) Zoom(1f);
            }
        }

        public void Zoom(float magnitude)
        {
            float cameraDepth = -camera.transform.position.z - globe.Scale * 0.8f;   //converts screenPosition to worldDepth, assumes globes face its center
            float dx = cameraDepth * magnitude;                                                                             //the amount by which the camera postion willl be modified, assumes globes position is zero

            float maxD = globe.Scale / Mathf.Tan(camera.fieldOfView * camera.aspect * Mathf.Deg2Rad / 4f);                                 //the maximum distance away from the globe
            float radius = globe.GetRadius(Vector3.back) * 1.25f;
            float totalZoom = -Mathf.Clamp(dx + globe.Scale * 0.8f, radius, maxD);
            camera.transform.position = new Vector3(0f, 0f, totalZoom);                                                                    //position the camera
        }

        public void Spin(float degrees)
        {
            globe.transform.Rotate(new Vector3(0, 0, degrees), Space.World);
        }
    }
}
