// Stand-in for the UI toolkit's tweens (TweenColor, TweenAlpha, TweenPosition): a component on the object that
// moves a value from where it is to the target over the duration, in scaled time, then disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float m_Elapsed = 0f;

	protected abstract void _Apply(float factor);	// 0 = start value, 1 = target

	protected void Update()
	{
		m_Elapsed += Time.deltaTime;
		_Sample(duration > 0f ? Mathf.Clamp01(m_Elapsed / duration) : 1f);
	}

	void _Sample(float factor)
	{
		_Apply(factor);
		if (factor >= 1f) enabled = false;
	}

	protected static T _Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		if (tw == null) tw = go.AddComponent<T>();
		tw.duration = duration;
		((UITweener)tw).m_Elapsed = 0f;
		tw.enabled = true;
		return tw;
	}

	protected void _Started()
	{
		if (duration <= 0f) _Sample(1f);
	}
}

// Moves the colour of the object's widget, else of its renderer's material.
public class TweenColor : UITweener
{
	public Color from, to;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			Renderer r = GetComponent<Renderer>();
			return r != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null) r.material.color = value;
		}
	}

	protected override void _Apply(float factor)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = _Begin<TweenColor>(go, duration);
		tw.from = tw.value;
		tw.to = color;
		tw._Started();
		return tw;
	}
}

// Moves the alpha of the object's panel.
public class TweenAlpha : UITweener
{
	public float from, to;

	protected override void _Apply(float factor)
	{
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) p.alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = _Begin<TweenAlpha>(go, duration);
		UIPanel p = go.GetComponent<UIPanel>();
		tw.from = p != null ? p.alpha : 1f;
		tw.to = alpha;
		tw._Started();
		return tw;
	}
}

// Moves the object's local position.
public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void _Apply(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tw = _Begin<TweenPosition>(go, duration);
		tw.from = go.transform.localPosition;
		tw.to = pos;
		tw._Started();
		return tw;
	}
}
