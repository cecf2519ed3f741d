/*
 * Pans and zooms an orthographic main camera by touch, keeping three child cameras at the same
 * size and the view inside a rectangle that shrinks as the camera zooms out. OnGUI records
 * single-finger presses, moves the camera on each drag event and turns the release into a glide
 * velocity. Update tracks pinches and applies the glide. Once no finger is down, it springs the
 * size back inside the soft limits, and it animates a zoom-in while the Lua side reports entering
 * the main view. BorderMove and BorderScale keep the position in bounds. Timestamps from the
 * speedTime clock link press, drag and release.
 */
using System;
using Bow.Data;
using Bow.LuaToCS;
using Bow.UI;
using Bow.Util;
using LuaFramework;
using UnityEngine;

public class MainCameraScale : MonoBehaviour
{
	/// <summary>
	/// Set on a single-finger press and cleared on release or when a different finger shows up in a
	/// drag.
	/// </summary>
	public bool IsMousePressed
	{
		get
		{
			return this.isMousePressed;
		}
	}

	/// <summary>
	/// True only during a one-finger drag; cleared on release, over UI, or when a pinch begins.
	/// </summary>
	public bool IsCameraMove
	{
		get
		{
			return this.isCameraMove;
		}
	}

	/// <summary>
	/// Screen-aspect factor from SetCameraSize and Update; the hard size limits and border margins
	/// are divided by it.
	/// </summary>
	public float Adjustor
	{
		get
		{
			return this.adjustor;
		}
	}

	private void Start()
	{
		this.m_cam = base.transform.gameObject.GetComponent<Camera>();
		this.m_effectCamera = base.transform.FindChild("EffectCamera").GetComponent<Camera>();
		this.m_farmerCamera = base.transform.FindChild("FarmerCamera").GetComponent<Camera>();
		this.m_highLightCamera = base.transform.FindChild("HighLightCamera").GetComponent<Camera>();
		UICamera.currentCamera = this.m_cam;
		this.initCameraSize = this.m_cam.orthographicSize;
		// Also records the screen size that Update compares against and sets all four cameras to
		// BestCameraSize, which becomes initCameraSize.
		this.SetCameraSize(this.m_cam);
	}

	private void OnGUI()
	{
		if (Event.current.type == EventType.MouseDown && UICamera.currentCamera != null)
		{
			// A press is tracked only with exactly one touch; its position and the speedTime clock
			// mark the start of a possible drag and glide.
			if (Input.touchCount == 1)
			{
				this.touch = Input.GetTouch(0);
				this.first = Event.current.mousePosition;
				this.startMousePosition = Event.current.mousePosition;
				this.startTime = this.speedTime;
				this.isMousePressed = true;
			}
			// Presses over UI or on a collider tagged "OperationBtn" stop here. Any other press
			// whose hit has no "Building" parent, or that hits nothing, tells the Lua
			// BuildingScene to reset its dragged building.
			if (UICamera.isOverUI)
			{
				return;
			}
			Ray buttonRay = UICamera.currentCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit buttonHit;
			if (Physics.Raycast(buttonRay, out buttonHit) && buttonHit.collider.gameObject.transform.tag == "OperationBtn")
			{
				return;
			}
			Ray buildingRay = this.m_cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit buildingHit;
			if (Physics.Raycast(buildingRay, out buildingHit))
			{
				if (buildingHit.collider.gameObject.transform.parent.tag != "Building")
				{
					Util.CallMethod("BuildingScene", "ResetDragingBuildingState", new object[0]);
				}
			}
			else
			{
				Util.CallMethod("BuildingScene", "ResetDragingBuildingState", new object[0]);
			}
		}
		else if (this.isMousePressed && !LuaToCSFunction.IsEnterMainValue() && Input.touchCount == 1 && !UICamera.isOverUI && Event.current.type == EventType.MouseDrag && !ConfigManager.Instance.IsDragingModel)
		{
			// A different finger means the tracked touch ended, so the press is dropped rather
			// than jumping the camera.
			if (Input.GetTouch(0).fingerId != this.touch.fingerId)
			{
				this.isMousePressed = false;
				return;
			}
			this.isCameraScale = false;
			this.isCameraMove = true;
			this.second = Event.current.mousePosition;
			// World shift from the previous event to this one, scaled by the zoom relative to
			// initCameraSize: at size 8 with initCameraSize 4 a drag moves twice as far.
			this.m_targetPos = (this.m_cam.ScreenToWorldPoint(this.first) - this.m_cam.ScreenToWorldPoint(this.second)) * this.m_cam.orthographicSize / this.initCameraSize;
			// y is negated because GUI event positions count y downward while world y points up;
			// the camera moves opposite to the finger.
			this.m_targetPos = base.transform.position + new Vector3(this.m_targetPos.x, -this.m_targetPos.y, this.m_targetPos.z);
			this.m_targetPos.z = -10f;
			// Last step in the finger's direction; GetVector takes its length as moveDis, which
			// decides whether a glide follows.
			this.moveInertia = this.m_cam.ScreenToWorldPoint(this.second) - this.m_cam.ScreenToWorldPoint(this.first);
			this.moveInertia = new Vector3(this.moveInertia.x, -this.moveInertia.y, 0f);
			// Advancing first makes each event use only its own step.
			this.first = this.second;
			this.SizeDisX = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * (this.StandardWidth / this.StandardHeight);
			this.SizeDisY = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * 1f;
			this.m_targetPos = this.BorderMove(this.m_targetPos);
			// A zero-length tween, so the camera jumps straight to the clamped target.
			TweenPosition.Begin(this.m_cam.transform.gameObject, 0f, this.m_targetPos);
			// Total world shift since the press, which GetVector later turns into the glide
			// velocity.
			this.inertia = this.m_cam.ScreenToWorldPoint(this.second) - this.m_cam.ScreenToWorldPoint(this.startMousePosition);
			this.inertia = new Vector3(this.inertia.x, -this.inertia.y, 0f);
			this.lastMoveTime = this.speedTime;
		}
		else if (Event.current.type == EventType.MouseUp)
		{
			// Hold time from press to release sets the glide strength in GetVector.
			this.mouseEndTime = this.speedTime;
			this.holdDuration = this.mouseEndTime - this.startTime;
			this.inertia = this.GetVector(this.holdDuration);
			this.first = Vector2.zero;
			this.second = Vector2.zero;
			this.isCameraMove = false;
			this.isMousePressed = false;
			this.isCameraScale = false;
		}
	}

	private void HandleMouseInput()
	{
		// A glide runs only after a release that came within 0.1 s of the last drag step, with a
		// last step over 0.05 world units, and while no button is held and no pinch runs.
		if (!Input.GetMouseButton(0) && !this.isCameraScale && !LuaToCSFunction.IsEnterMainValue() && this.mouseEndTime > 0f && this.lastMoveTime > 0f && this.mouseEndTime - this.lastMoveTime <= 0.1f && this.moveDis > 0.05f)
		{
			// Negated so the glide keeps the camera going the way the drag moved it. The 10%
			// per-frame decay stops once both components are 0.2 or less; an inertia of 1.0 falls
			// to 0.185 after 16 frames.
			this.currentSpeed = -this.inertia * Time.deltaTime;
			if (Mathf.Abs(this.inertia.y) > 0.2f || Mathf.Abs(this.inertia.x) > 0.2f)
			{
				this.inertia -= this.inertia / 10f;
			}
			else
			{
				this.inertia = Vector3.zero;
			}
			base.transform.position += this.currentSpeed;
			base.transform.position = this.BorderMove(base.transform.position);
			// Clearing the timestamps and moveDis ends the glide, since the entry check needs them
			// above zero.
			if (Mathf.Abs(this.inertia.y) <= 0.2f && Mathf.Abs(this.inertia.x) <= 0.2f)
			{
				this.lastMoveTime = 0f;
				this.mouseEndTime = 0f;
				this.speedTime = 0f;
				this.moveDis = 0f;
			}
		}
	}

	/// <summary>
	/// Mouse path: a press stops any glide, holding drags the camera against the axis deltas
	/// divided by 3.5, and the release keeps the last delta as glide speed.
	/// </summary>
	private void HandlePCInput()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.inertiaSpeed = Vector3.zero;
		}
		if (Input.GetMouseButton(0) && !ConfigManager.Instance.IsDragingModel)
		{
			float mouseX = Input.GetAxis("Mouse X");
			float mouseY = Input.GetAxis("Mouse Y");
			Vector3 dragPos = base.transform.position - new Vector3(mouseX / 3.5f, mouseY / 3.5f, 0f);
			dragPos = this.BorderMove(dragPos);
			if (base.transform.position != dragPos)
			{
				base.transform.position = dragPos;
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			float mouseX = Input.GetAxis("Mouse X");
			float mouseY = Input.GetAxis("Mouse Y");
			this.inertiaSpeed = new Vector3(mouseX / 3.5f, mouseY / 3.5f, 0f);
		}
		if (this.inertiaSpeed.x != 0f || this.inertiaSpeed.y != 0f)
		{
			// The position is taken before the decay, so the last nonzero speed still moves the
			// camera once.
			Vector3 glidePos = base.transform.position - this.inertiaSpeed;
			if (Mathf.Abs(this.inertiaSpeed.y) > 0.2f || Mathf.Abs(this.inertiaSpeed.x) > 0.2f)
			{
				this.inertiaSpeed -= this.inertiaSpeed / 10f;
			}
			else
			{
				this.inertiaSpeed = Vector3.zero;
			}
			glidePos = this.BorderMove(glidePos);
			// A result exactly at the origin is not applied.
			if (glidePos.x != 0f || glidePos.y != 0f)
			{
				base.transform.position = glidePos;
			}
		}
		if (Input.GetAxis("Mouse ScrollWheel") != 0f)
		{
			// Wheel up zooms in by 5% of the current size, not below DefaultMinSize / adjustor;
			// size 4 becomes 3.8. Dropping under MinCameraSize sets narrow, so Update eases back
			// out.
			if (Input.GetAxis("Mouse ScrollWheel") > 0f)
			{
				this.m_cam.orthographicSize -= this.m_cam.orthographicSize * this.m_scaleSpeed;
				if (this.m_cam.orthographicSize <= this.DefaultMinSize / this.adjustor)
				{
					this.m_cam.orthographicSize = this.DefaultMinSize / this.adjustor;
				}
				if (this.m_cam.orthographicSize < this.MinCameraSize)
				{
					this.narrow = true;
				}
			}
			else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
			{
				// Wheel down zooms out by 5%, capped at DefaultMaxSize / adjustor. Going over
				// MaxCameraSize sets boost, and BorderScale pulls the view in by the size change.
				float oldSize = this.m_cam.orthographicSize;
				float newSize = this.m_cam.orthographicSize + this.m_cam.orthographicSize * this.m_scaleSpeed;
				this.m_cam.orthographicSize = newSize;
				if (this.m_cam.orthographicSize >= this.DefaultMaxSize / this.adjustor)
				{
					this.m_cam.orthographicSize = this.DefaultMaxSize / this.adjustor;
				}
				if (this.m_cam.orthographicSize > this.MaxCameraSize)
				{
					this.boost = true;
				}
				this.SizeDisX = (this.m_cam.orthographicSize - oldSize) * (this.StandardWidth / this.StandardHeight);
				this.SizeDisY = (this.m_cam.orthographicSize - oldSize) * 1f;
				this.BorderScale(this.SizeDisX, this.SizeDisY);
			}
			this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
			this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
			this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
			this.oldPosition1 = this.newPosition1;
			this.oldPosition2 = this.newPosition2;
		}
	}

	/// <summary>
	/// Side effect: sets moveDis from the last drag step. A hold under 1 s scales the total shift
	/// by (1 - hold) * 10, so 0.2 s gives 8 times. A hold of 1 s or more multiplies by the hold
	/// time, and zero or less gives no glide.
	/// </summary>
	private Vector3 GetVector(float holdTime)
	{
		this.moveDis = Mathf.Sqrt(this.moveInertia.x * this.moveInertia.x + this.moveInertia.y * this.moveInertia.y);
		Vector3 result = Vector3.zero;
		if (holdTime > 0f && holdTime < 1f)
		{
			result = this.inertia * (1f - holdTime) * 10f;
		}
		else if (holdTime >= 1f)
		{
			result = this.inertia * holdTime;
		}
		else if (holdTime <= 0f)
		{
			result = Vector3.zero;
		}
		return result;
	}

	private void Update()
	{
		// When the screen size changes, adjustor is recomputed and the position re-clamped at
		// once.
		if (this.StandardWidth != (float)Screen.width || this.StandardHeight != (float)Screen.height)
		{
			float baseAspect = 1.6f;
			float aspect = (float)Screen.width / Screen.height;
			this.StandardWidth = (float)Screen.width;
			this.StandardHeight = (float)Screen.height;
			if (aspect >= baseAspect)
			{
				this.adjustor = aspect / baseAspect;
			}
			else
			{
				this.adjustor = baseAspect / aspect;
			}
			this.SizeDisX = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * (this.StandardWidth / this.StandardHeight);
			this.SizeDisY = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * 1f;
			Vector3 detalPosition = base.transform.position;
			detalPosition = this.BorderMove(detalPosition);
			TweenPosition.Begin(this.m_cam.transform.gameObject, 0f, detalPosition);
		}
		// Running clock for press, last-drag and release times; a finished glide clears it.
		this.speedTime += Time.deltaTime;
		if (LuaToCSFunction.IsEnterMainValue())
		{
			// While entering the main view, shrinks by 2% per frame (0.4 * 0.05) until it reaches
			// BestCameraSize, then notifies the Lua side and snaps. From size 8 this takes 35
			// frames.
			this.m_cam.orthographicSize -= this.m_cam.orthographicSize * 0.4f * this.m_scaleSpeed;
			this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
			this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
			this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
			if (this.m_cam.orthographicSize <= this.BestCameraSize)
			{
				LuaToCSFunction.SetCameraScaleMove(false);
				LuaToCSFunction.SetMainScaleFinish();
				this.m_cam.orthographicSize = this.BestCameraSize;
				this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
			}
		}
		// With no finger down, a size pushed past a soft limit eases back 5% per frame and then
		// snaps to the limit. boost and narrow restrict this to overshoots made by zooming.
		if (Input.touchCount == 0)
		{
			if (this.m_cam.orthographicSize > this.MaxCameraSize && this.boost)
			{
				this.m_cam.orthographicSize -= this.m_cam.orthographicSize * this.m_scaleSpeed;
				this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
				if (this.m_cam.orthographicSize <= this.MaxCameraSize)
				{
					this.boost = false;
					this.m_cam.orthographicSize = this.MaxCameraSize;
					this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
					this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
					this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
				}
			}
			if (this.m_cam.orthographicSize < this.MinCameraSize && this.narrow)
			{
				this.m_cam.orthographicSize += this.m_cam.orthographicSize * this.m_scaleSpeed;
				this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
				this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
				if (this.m_cam.orthographicSize >= this.MinCameraSize)
				{
					this.narrow = false;
					this.m_cam.orthographicSize = this.MinCameraSize;
					this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
					this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
					this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
				}
			}
		}
		// Over UI nothing below runs: no pinch tracking, glide or scaling this frame.
		if (UICamera.isOverUI)
		{
			this.isCameraMove = false;
			this.isCameraScale = false;
			return;
		}
		// Either finger moving switches to scaling. The old pair is seeded on the first frame, so
		// the first comparison finds no change.
		if (Input.touchCount > 1 && (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved))
		{
			this.isCameraMove = false;
			this.isCameraScale = true;
			if (this.oldPosition1 == Vector2.zero || this.oldPosition2 == Vector2.zero)
			{
				this.oldPosition1 = Input.GetTouch(0).position;
				this.oldPosition2 = Input.GetTouch(1).position;
			}
			this.newPosition1 = Input.GetTouch(0).position;
			this.newPosition2 = Input.GetTouch(1).position;
		}
		this.HandleMouseInput();
		if (this.isCameraScale && !LuaToCSFunction.IsEnterMainValue())
		{
			this.ModifyCameraSize();
		}
		else
		{
			// Outside a pinch, the pinch speed and stored positions reset, so the next pinch
			// starts fresh.
			this.scaleSpeed = 0.05f;
			this.oldPosition1 = Vector2.zero;
			this.oldPosition2 = Vector2.zero;
			this.newPosition1 = Vector2.zero;
			this.newPosition2 = Vector2.zero;
		}
	}

	/// <summary>
	/// Keeps the camera inside ±MaxPositionX and ±MaxPositionY, shrunk by margins that grow with
	/// the size. At 16:9 with adjustor 1.11 and size 4: y margin 4 - 3/1.11 = 1.3 and x margin 1.3
	/// * 1.778 = 2.31, so x stays within ±9.57 and y within ±6.2. If a margin exceeds its maximum,
	/// the bounds cross and the later check wins.
	/// </summary>
	private Vector3 BorderMove(Vector3 detalPosition)
	{
		this.SizeDisX = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * (this.StandardWidth / this.StandardHeight);
		this.SizeDisY = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * 1f;
		if (detalPosition.x.CompareTo(-this.MaxPositionX + this.SizeDisX) < 0)
		{
			detalPosition.x = -this.MaxPositionX + this.SizeDisX;
		}
		if (detalPosition.x.CompareTo(this.MaxPositionX - this.SizeDisX) > 0)
		{
			detalPosition.x = this.MaxPositionX - this.SizeDisX;
		}
		if (detalPosition.y.CompareTo(this.MaxPositionY - this.SizeDisY) > 0)
		{
			detalPosition.y = this.MaxPositionY - this.SizeDisY;
		}
		if (detalPosition.y.CompareTo(-this.MaxPositionY + this.SizeDisY) < 0)
		{
			detalPosition.y = -this.MaxPositionY + this.SizeDisY;
		}
		return detalPosition;
	}

	/// <summary>
	/// Applies one pinch step from the distance change between the stored and current finger pairs.
	/// </summary>
	private void ModifyCameraSize()
	{
		int dir = this.isEnlarge(this.oldPosition1, this.oldPosition2, this.newPosition1, this.newPosition2);
		if (dir > 0)
		{
			this.m_cam.orthographicSize -= this.m_cam.orthographicSize * this.scaleSpeed;
			if (this.m_cam.orthographicSize <= this.DefaultMinSize / this.adjustor)
			{
				this.m_cam.orthographicSize = this.DefaultMinSize / this.adjustor;
			}
			if (this.m_cam.orthographicSize < this.MinCameraSize)
			{
				this.narrow = true;
			}
		}
		else if (dir < 0)
		{
			float oldSize = this.m_cam.orthographicSize;
			float newSize = this.m_cam.orthographicSize + this.m_cam.orthographicSize * this.scaleSpeed;
			this.m_cam.orthographicSize = newSize;
			if (this.m_cam.orthographicSize >= this.DefaultMaxSize / this.adjustor)
			{
				this.m_cam.orthographicSize = this.DefaultMaxSize / this.adjustor;
			}
			if (this.m_cam.orthographicSize > this.MaxCameraSize)
			{
				this.boost = true;
			}
			this.SizeDisX = (this.m_cam.orthographicSize - oldSize) * (this.StandardWidth / this.StandardHeight);
			this.SizeDisY = (this.m_cam.orthographicSize - oldSize) * 1f;
			this.BorderScale(this.SizeDisX, this.SizeDisY);
		}
		else
		{
			// With no step, the old positions stay, so slow moves add up until they pass the
			// 10-pixel threshold.
			return;
		}
		this.m_effectCamera.orthographicSize = this.m_cam.orthographicSize;
		this.m_farmerCamera.orthographicSize = this.m_cam.orthographicSize;
		this.m_highLightCamera.orthographicSize = this.m_cam.orthographicSize;
		// The reference pair moves to the current fingers only after a step.
		this.oldPosition1 = this.newPosition1;
		this.oldPosition2 = this.newPosition2;
	}

	/// <summary>
	/// After a zoom-out, moves the camera toward the centre by the size change on each side where
	/// it now lies past the bounds. At or above MaxStaticCameraSize / adjustor, it snaps to the
	/// bound instead. Example: 4 to 4.2 at 16:9 moves x in by 0.2 * 1.778 = 0.36.
	/// </summary>
	private void BorderScale(float offsetX, float offsetY)
	{
		this._target = base.transform.position;
		this.SizeDisX = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * (this.StandardWidth / this.StandardHeight);
		this.SizeDisY = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * 1f;
		if (this._target.x.CompareTo(-this.MaxPositionX + this.SizeDisX) < 0)
		{
			this._target.x += offsetX;
			if (this.m_cam.orthographicSize >= this.MaxStaticCameraSize / this.adjustor)
			{
				this._target.x = -this.MaxPositionX + this.SizeDisX;
			}
		}
		if (this._target.x.CompareTo(this.MaxPositionX - this.SizeDisX) > 0)
		{
			this._target.x -= offsetX;
			if (this.m_cam.orthographicSize >= this.MaxStaticCameraSize / this.adjustor)
			{
				this._target.x = this.MaxPositionX - this.SizeDisX;
			}
		}
		if (this._target.y.CompareTo(this.MaxPositionY - this.SizeDisY) > 0)
		{
			this._target.y -= offsetY;
			if (this.m_cam.orthographicSize >= this.MaxStaticCameraSize / this.adjustor)
			{
				this._target.y = this.MaxPositionY - this.SizeDisY;
			}
		}
		if (this._target.y.CompareTo(-this.MaxPositionY + this.SizeDisY) < 0)
		{
			this._target.y += offsetY;
			if (this.m_cam.orthographicSize >= this.MaxStaticCameraSize / this.adjustor)
			{
				this._target.y = -this.MaxPositionY + this.SizeDisY;
			}
		}
		base.transform.position = this._target;
	}

	/// <summary>
	/// Spreading the fingers by 10 px or more returns 1, closing them by as much returns -1, and
	/// anything smaller returns 0. The change divided by 800 becomes scaleSpeed, so 300 to 340 px
	/// gives 0.05.
	/// </summary>
	private int isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)
	{
		float oldDistance = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
		float newDistance = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
		if (newDistance - oldDistance >= 10f)
		{
			this.scaleSpeed = (newDistance - oldDistance) / 800f;
			return 1;
		}
		if (oldDistance - newDistance >= 10f)
		{
			this.scaleSpeed = (oldDistance - newDistance) / 800f;
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// adjustor is the ratio of the wider to the narrower of the screen aspect and 1.6, so never
	/// below 1.
	/// </summary>
	private void SetCameraSize(Camera camera)
	{
		float baseAspect = 1.6f;
		float aspect = (float)Screen.width / Screen.height;
		this.StandardWidth = (float)Screen.width;
		this.StandardHeight = (float)Screen.height;
		if (aspect >= baseAspect)
		{
			this.adjustor = aspect / baseAspect;
		}
		else
		{
			this.adjustor = baseAspect / aspect;
		}
		this.initCameraSize = this.BestCameraSize;
		camera.orthographicSize = this.initCameraSize;
		this.m_effectCamera.orthographicSize = this.initCameraSize;
		this.m_farmerCamera.orthographicSize = this.initCameraSize;
		this.m_highLightCamera.orthographicSize = this.initCameraSize;
		this.SizeDisX = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * (this.StandardWidth / this.StandardHeight);
		this.SizeDisY = (this.m_cam.orthographicSize - this.ConstSize / this.adjustor) * 1f;
	}

	private Camera m_cam;

	private Camera m_effectCamera;

	private Camera m_farmerCamera;

	private Camera m_highLightCamera;

	private Vector2 oldPosition1 = Vector2.zero;

	private Vector2 oldPosition2 = Vector2.zero;

	private bool isMousePressed;

	private bool isCameraMove;

	private bool isCameraScale;

	/// <summary>
	/// Fixed step for wheel zoom and spring-back; scaleSpeed below is set on each pinch step.
	/// </summary>
	private float m_scaleSpeed = 0.05f;

	private float scaleSpeed = 0.1f;

	/// <summary>
	/// Soft limits: zooming may pass them, but the size eases back once no finger is down.
	/// </summary>
	public float MaxCameraSize = 8.38f;

	public float MinCameraSize = 3f;

	private Vector2 newPosition1;

	private Vector2 newPosition2;

	private float adjustor;

	public float SizeDisX;

	public float SizeDisY;

	private bool narrow;

	private bool boost;

	private Vector3 m_targetPos;

	/// <summary>
	/// Hard limits, divided by adjustor before use.
	/// </summary>
	public float DefaultMinSize = 2f;

	public float DefaultMaxSize = 10.38f;

	public float BestCameraSize = 4f;

	public float MaxPositionX = 11.88f;

	public float MaxPositionY = 7.5f;

	private Vector3 _target;

	private float StandardWidth;

	private float StandardHeight;

	/// <summary>
	/// Compared after dividing by adjustor; at or above it, BorderScale snaps to the bound.
	/// </summary>
	private float MaxStaticCameraSize = 10.4f;

	/// <summary>
	/// Divided by adjustor and subtracted from the size to get the border margins.
	/// </summary>
	private float ConstSize = 3f;

	private float speedTime;

	private float lastMoveTime;

	private float mouseEndTime;

	private float startTime;

	private float holdDuration;

	private Vector2 startMousePosition;

	private Vector3 inertia;

	private Vector3 inertiaSpeed;

	private Vector3 currentSpeed;

	private Vector3 moveInertia;

	private float moveDis;

	private bool runType;

	/// <summary>
	/// Kept to check that drag events come from the finger that pressed.
	/// </summary>
	private Touch touch;

	private Vector2 first = Vector2.zero;

	private Vector2 second = Vector2.zero;

	/// <summary>
	/// Reference size for drag scaling; SetCameraSize sets it to BestCameraSize.
	/// </summary>
	private float initCameraSize = 1f;

	private Vector3 movingDis = Vector3.zero;

	private Vector2 mouseUpPos = Vector2.zero;
}
