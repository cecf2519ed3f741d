/*
 * Lets the player open a delete button on one of their own guard units and send a remove-guard
 * request from it. Start caches the unit's SoldierContext and its GuardDelBtn child. A click
 * ray-casts from the game camera, and the tag of the first collider hit chooses between toggling
 * the button and sending the request.
 */
using UnityEngine;
using Bow.Solider;
using Bow.Util;

namespace Bow.Soldier
{
    public class DelGuardScript : MonoBehaviour
    {
        GameObject m_delGuardBtn;
        SoldierContext m_soldierContext;

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            m_soldierContext = this.transform.GetComponent<SoldierContext>();
            m_delGuardBtn = this.transform.FindChild("GuardDelBtn").gameObject;
            // Cancels the unit's x and y scale so the button keeps its own size on scaled units.
            m_delGuardBtn.transform.localScale = new Vector3(1 / this.transform.localScale.x, 1 / this.transform.localScale.y, 1);
        }

        void OnMouseDown()
        {
            Ray ray = AppConfig.GameCamera.camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // New players and units of the enemy camp get no response.
                if (!Data.ConfigManager.Instance.IsNewPlayer && m_soldierContext.Camp == Data.BattleCamp.Self)
                {
                    if (hit.collider.gameObject.tag == "Player")
                    {
                        m_delGuardBtn.SetActive(!m_delGuardBtn.activeSelf);
                    }
                    else if (hit.collider.gameObject.tag == "UI")
                    {
                        // Sends the unit's LivingId to the server and hides the button without
                        // waiting for a reply.
                        PublicData.SocketData.CtoS.Game.DelGuardCSData csData = new PublicData.SocketData.CtoS.Game.DelGuardCSData();
                        csData.ID = m_soldierContext.LivingId;
                        Network.SocketManager.Instance.Out.SendRemoveGuard(csData);
                        m_delGuardBtn.SetActive(false);
                    }
                }
            }
        }
    }
}
