/*
 * A bar that scales its width to a percentage and fades through an AnimationCurve evaluated at the
 * time since the last real change. Init must run before Update or SetPercent, because it caches
 * the renderer and takes the current width as 100%.
 */
using UnityEngine;

public class DisplayBar : MonoBehaviour
{
	public AnimationCurve fadeRate;

	float maxX;

	float lastPercent;

	SpriteRenderer rend;

	bool canFade = true;

	float timePassed;

	public void Init()
	{
		rend = GetComponent<SpriteRenderer>();
		maxX = transform.localScale.x;
		lastPercent = 1;
	}

	void Update()
	{
		if (canFade)
		{
			timePassed += Time.deltaTime;
		}
		else
		{
			// While fading is disabled the timer stays at 0, so the bar holds the curve's starting
			// alpha.
			timePassed = 0;
		}

		SetTransparency(fadeRate.Evaluate(timePassed));
	}

	public void SetPercent(float percent)
	{
		// Changes of 0.01 or less are ignored, so small jitter does not reset the fade. For
		// example, going from 0.5 to 0.505 does nothing.
		if (Mathf.Abs(percent - lastPercent) > 0.01f)
		{
			lastPercent = percent;
			Vector3 temp = transform.localScale;
			temp.x = percent * maxX;
			transform.localScale = temp;
			timePassed = 0;
		}
	}

	public void SetColor(Color color)
	{
		if (rend.color != color)
		{
			rend.color = color;
		}
	}

	public void SetCanFade(bool canFade)
	{
		this.canFade = canFade;
	}
	
	void SetTransparency(float alpha)
	{
		Color col = rend.color;
		
		col.a = alpha;
		
		rend.color = col;
		// The renderer is turned off once the alpha reaches 0.
		rend.enabled = (col.a > 0);
	}
}
