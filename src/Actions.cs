/*
 * Coroutine helpers that animate a transform's rotation or position, or the alpha of an object's
 * renderers, a little each frame. Each one calls an optional completion delegate when it reaches
 * its target. Every method returns an IEnumerator that the caller must pass to StartCoroutine, and
 * nothing runs until then. The timed steps advance by Time.deltaTime, so they pause when the time
 * scale is zero. Lerp instead uses unscaled time and reports each value through its callback.
 */
using System.Collections;
using UnityEngine;

public static class Actions
{
	public delegate void CompleteDelegate();
	public static IEnumerator Rotate(this Transform transform, Vector3 eulerAngles, float time, Space relativeTo, CompleteDelegate complete = null)
	{
		Quaternion startQuaternion = transform.rotation;
		// The target is relative to the starting rotation, so Euler (0, 90, 0) turns a further 90
		// degrees from wherever the transform began, about its own axes or, in world space, the world's.
		Quaternion endQuaternion = relativeTo == Space.Self ? transform.rotation * Quaternion.Euler(eulerAngles) : Quaternion.Euler(eulerAngles) * transform.rotation;

		float timer = 0.0f;
		// Quaternion.Lerp clamps its factor, so once timer reaches time the rotation sits on the
		// end value and the equality check ends the loop.
		while (transform.rotation != endQuaternion)
		{
			transform.rotation = Quaternion.Lerp(startQuaternion, endQuaternion, timer / time);

			timer += Time.deltaTime;
			yield return new YieldInstruction();

		}
		if (complete != null)
		{
			complete();
		}
	}
	
	public static IEnumerator MoveLocal(this Transform transform, Vector3 position, float time, CompleteDelegate complete = null)
	{
		Vector3 startPosition = transform.localPosition;

		float timer = 0.0f;
		while (timer <= time)
		{
			transform.localPosition = Vector3.Lerp(startPosition, position, timer / time);

			timer += Time.deltaTime;
			yield return new YieldInstruction();

		}
		// The last pass usually uses a factor just under one (0.3 s frames with time 1 give 0,
		// 0.3, 0.6, 0.9), so this snaps exactly onto the target.
		transform.localPosition = position;
		if (complete != null)
		{
			complete();
		}
	}
	
	public static IEnumerator SmoothDamp(this Transform transform, Vector3 position, float time, CompleteDelegate complete = null)
	{
		Vector3 vel = new Vector3();

		// Stops when every axis is within Mathf.Approximately of the target or the damping
		// velocity has dropped to about zero, then snaps onto the target; time is SmoothDamp's
		// smoothing time, not a fixed duration.
		bool settled = Misc.Approximately(position, transform.localPosition);
		while (!settled)
		{
			transform.localPosition = Vector3.SmoothDamp(transform.localPosition, position, ref vel, time);
			yield return new YieldInstruction();
			settled = ( Misc.Approximately(position, transform.localPosition) || Misc.Approximately(vel,Vector3.zero));
		}
		transform.localPosition = position;
		if (complete != null)
		{
			complete();
		}
	}
	public static IEnumerator Move(this Transform transform, Vector3 position, float time, CompleteDelegate complete = null)
	{
		Vector3 startPosition = transform.position;

		float timer = 0.0f;
		while (timer <= time)
		{
			transform.position = Vector3.Lerp(startPosition, position, timer / time);

			timer += Time.deltaTime;
			yield return new YieldInstruction();

		}
		transform.position = position;
		if (complete != null)
		{
			complete();
		}
	}

	public static IEnumerator SetAlpha(this GameObject gameObject, float fromAlpha, float toAlpha, float time, CompleteDelegate complete = null)
	{
		float timer = 0.0f;
		float alpha = fromAlpha;
		
		// Renderers are collected once, so children added during the fade keep their alpha.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		CanvasRenderer[] canvasRenderers = gameObject.GetComponentsInChildren<CanvasRenderer>();
		
		while (alpha != toAlpha)
		{
			alpha = Mathf.Lerp(fromAlpha, toAlpha, timer / time);

			foreach(var r in renderers)
			{
				// Reading Renderer.material gives this renderer its own material instance, so the
				// alpha change does not alter the shared material.
				var color = r.material.color;
				color.a = alpha;
				r.material.color = color;
			}
			foreach(var r in canvasRenderers)
			{
				r.SetAlpha(alpha);
			}
			
			timer += Time.deltaTime;
			yield return new YieldInstruction();

		}
		if (complete != null)
		{
			complete();
		}
	}

	/// <summary>
	/// Runs on unscaled time, so it also works while the game is paused; the callback gets each
	/// in-between value with false, then exactly to with true, once.
	/// </summary>
	public static IEnumerator Lerp(float from, float to, float time, System.Action<float, bool> callback)
	{
		float val = from;
		float timer = 0.0f;
		while (!Mathf.Approximately(val, to))
		{
			val = Mathf.Lerp(from, to, timer / time);

			timer += Time.unscaledDeltaTime;
			callback(val, false);
			yield return new YieldInstruction();
		}
		callback(to, true);
	}

}
