/*
 * Lets the player drag a battle camera sideways between symmetric limits and runs scripted pans to
 * those limits. Start sizes the limit from the screen width, then either opens the newbie view
 * through Lua or, unless reconnecting, plays an intro pan. OnGUI turns a press on a collider
 * tagged "Scene" into a drag target, and Update eases the camera toward it while copying the
 * position to the effect camera. The coroutines tween both cameras and hold m_startMoveFlag false
 * while they run, so no new drag can start until they finish.
 */
using System;
using System.Collections;
using Bow.Util;
using LuaFramework;
using UnityEngine;

public class BattleCameraMove : MonoBehaviour
{
	private void Start()
	{
		this.m_camera = base.transform.GetComponent<Camera>();
		this.SetAdjustor(this.m_camera);
		// World point of the top-right screen corner; its x is what SetCameraBorder takes as the
		// screen width.
		this.m_screenSize = this.m_camera.ScreenToWorldPoint(new Vector2((float)Screen.width, (float)Screen.height));
		this.SetCameraBorder(this.m_screenSize.x);
		if (Bow.Data.ConfigManager.Instance.IsNewPlayer)
		{
			LuaManager manager = AppFacade.Instance.GetManager<LuaManager>("LuaScriptMgr");
			manager.ShowNewbieView();
		}
		else if (!Bow.Data.ConfigManager.Instance.ReconnectFlag)
		{
			new Task(this.CameraMoveTask(), true);
		}
	}

	private void SetCameraBorder(float screenWidth)
	{
		float playWidth = 0f;
		if ((Screen.width == 2048 && Screen.height == 1536) || (Screen.width == 857 && Screen.height == 643))
		{
			playWidth = 15.8f;
		}
		else
		{
			playWidth = 14.8f;
		}
		// Half the play width left over past the screen width; the camera x is kept between minus
		// and plus this value. Example: play width 14.8 and screen x 6.8 give a border of 4.
		this.m_border = (playWidth - screenWidth) / 2f;
	}

	private void OnGUI()
	{
		// Only a press whose ray hits a collider tagged "Scene" starts a drag, and any other hit
		// cancels it. A miss leaves m_moveFlag as it was.
		if (this.m_startMoveFlag && Event.current.type == EventType.MouseDown && UICamera.currentCamera != null)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit raycastHit;
			if (Physics.Raycast(ray, out raycastHit))
			{
				if (raycastHit.collider.gameObject.tag == "Scene")
				{
					this.m_moveFlag = true;
					this.first = Event.current.mousePosition;
					this.m_clickTransformPos = base.transform.position;
				}
				else
				{
					this.m_moveFlag = false;
				}
			}
		}
		else if (this.m_moveFlag && Event.current.type == EventType.MouseDrag)
		{
			this.second = Event.current.mousePosition;
			// Only x differs between the two points, so the target keeps the press-time y. The
			// shift is added to the press-time position, so the target follows the whole drag and
			// the camera moves opposite to the finger.
			this.m_targetPos = this.m_camera.ScreenToWorldPoint(new Vector3(this.first.x, 0f, 0f)) - this.m_camera.ScreenToWorldPoint(new Vector3(this.second.x, 0f, 0f));
			this.m_targetPos += this.m_clickTransformPos;
			// Clamp x to the range from -m_border to m_border, then fix z at -5.
			if (this.m_targetPos.x.CompareTo(this.m_border) > 0)
			{
				this.m_targetPos.x = this.m_border;
			}
			else if (this.m_targetPos.x.CompareTo(-1f * this.m_border) < 0)
			{
				this.m_targetPos.x = -1f * this.m_border;
			}
			this.m_targetPos.z = -5f;
		}
	}

	private void Update()
	{
		if (this.m_moveFlag)
		{
			// Eases toward the target over about m_speed seconds and keeps the effect camera at
			// the same spot.
			base.transform.position = Vector3.SmoothDamp(base.transform.position, this.m_targetPos, ref this.m_cameraVelocity, this.m_speed);
			Bow.Util.AppConfig.EffectCamera.position = base.transform.position;
		}
	}

	private void SetAdjustor(Camera camera)
	{
		float adjustor = 0f;
		float baseAspect = 1.6f;
		// Ratio of the wider to the narrower of the screen aspect and 1.6, so never below 1: 16:9
		// gives 1.778 / 1.6 = 1.11, and 4:3 gives 1.6 / 1.333 = 1.2.
		float aspect = (float)Screen.width / Screen.height;
		if (aspect < baseAspect)
		{
			adjustor = baseAspect / aspect;
			this.Adjustor = adjustor;
		}
		else
		{
			adjustor = aspect / baseAspect;
			this.Adjustor = adjustor;
		}
		// The listed resolutions override the ratio with 1.
		if ((Screen.width == 2048 && Screen.height == 1536) || (Screen.width == 960 && Screen.height == 640) || (Screen.width == 1024 && Screen.height == 768) || (Screen.width == 2732 && Screen.height == 2048))
		{
			adjustor = 1f;
			this.Adjustor = adjustor;
		}
	}

	private IEnumerator CameraMoveTask()
	{
		// Pans to +m_border over 1 s, then to -m_border over 1 s. It waits 2 s before the start
		// effect and 1 s more before dragging is allowed again.
		this.m_startMoveFlag = false;
		this.m_targetPos = new Vector3(this.m_border, base.transform.position.y, base.transform.position.z);
		iTween.MoveTo(base.gameObject, this.m_targetPos, 1f);
		iTween.MoveTo(AppConfig.EffectCamera.gameObject, this.m_targetPos, 1f);
		yield return new WaitForSeconds(1f);
		this.m_targetPos = new Vector3(-1f * this.m_border, base.transform.position.y, base.transform.position.z);
		iTween.MoveTo(base.gameObject, this.m_targetPos, 1f);
		iTween.MoveTo(AppConfig.EffectCamera.gameObject, this.m_targetPos, 1f);
		yield return new WaitForSeconds(2f);
		Bow.UI.GUIManager.Instance.BattleUI.PlayStartGameEffect();
		yield return new WaitForSeconds(1f);
		this.m_startMoveFlag = true;
		yield break;
	}

	/// <summary>
	/// forward scales the border: 1 targets x = m_border, -1 targets -m_border and 0 the centre.
	/// time is the tween length in seconds.
	/// </summary>
	internal void MoveCameraToBorder(int forward, int time)
	{
		new Task(this.MoveCameraToBorderTask(forward, time), true);
	}

	private IEnumerator MoveCameraToBorderTask(int forward, int time)
	{
		this.m_startMoveFlag = false;
		this.m_targetPos = new Vector3((float)forward * this.m_border, base.transform.position.y, base.transform.position.z);
		iTween.MoveTo(base.gameObject, this.m_targetPos, (float)time);
		iTween.MoveTo(AppConfig.EffectCamera.gameObject, this.m_targetPos, (float)time);
		yield return new WaitForSeconds((float)time);
		this.m_startMoveFlag = true;
		yield break;
	}

	internal void SetStartMoveFlag(bool allowDrag)
	{
		this.m_startMoveFlag = allowDrag;
	}

	/// <summary>
	/// Shared by the drag and the coroutines; Update only eases toward it while m_moveFlag is set.
	/// </summary>
	private Vector3 m_targetPos;

	private Vector2 first = Vector2.zero;

	public float Adjustor;

	private Camera m_camera;

	public float BgCameraMoveOffX = 0.3f;

	public Vector2 m_screenSize;

	private bool m_moveFlag;

	private float m_border;

	/// <summary>
	/// Gates the start of a drag; false while a scripted pan runs.
	/// </summary>
	private bool m_startMoveFlag = true;

	private Vector2 second = Vector2.zero;

	private Vector3 m_clickTransformPos;

	private float m_speed = 0.15f;

	private Vector3 m_cameraVelocity = Vector3.zero;
}
