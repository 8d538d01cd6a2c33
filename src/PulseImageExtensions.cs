/*
 * Pulses an IPulseImage's image: it fades in from zero alpha over 0.6 s, scales from 1 to 1.4 in
 * 0.4 s and then back to 1 in 0.2 s. The scaling runs as two chained Actions.Lerp coroutines on
 * the supplied object. The callback runs when the shrink ends. When that object is inactive, no
 * coroutine can start, so the callback runs at once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public static class PulseImageExtensions
{
	public static void PulseImage(this IPulseImage _this, Action callback = null)
	{
		var image = _this.GetImage();
		var behaviour = _this.GetObject();

		float t1 = 0.4f;
		float t2 = 0.2f;

		var v1 = 1;
		var v2 = 1.4f;

		image.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
		image.CrossFadeAlpha(1.0f, t1 + t2, true);

		if (behaviour.gameObject.activeInHierarchy)
		{
			behaviour.StartCoroutine(
				Actions.Lerp( 
					v1, 
					v2, 
					t1, 
					(v, finished) =>
					{
						if (finished)
						{
							behaviour.StartCoroutine(
								Actions.Lerp(
									v2, 
									v1, 
									t2, 
									(v_, finished_) =>
									{
										if (finished_)
										{
											image.transform.localScale = Vector3.one;
											if (callback != null)
											{
												callback();
											}
										}
										else
											image.transform.localScale = new Vector3(v_, v_, 1);
									})

								);
						}
						else
							image.transform.localScale = new Vector3(v, v, 1);
					}
				)
			);
		}
		else
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
