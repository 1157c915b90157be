// Stand-in for the UI toolkit's widgets (UIWidget, UILabel, UISprite, UIPanel, UIButton, UIToggle) and
// NGUITools: plain components holding what is shown; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UIToggle : MonoBehaviour
{
	public bool startsActive = false;	// the value until the toggle has started

	bool m_Started = false;
	bool m_Value = false;

	public bool value
	{
		get { return m_Started ? m_Value : startsActive; }
		set { if (m_Started) m_Value = value; else startsActive = value; }
	}

	void Start()
	{
		m_Value = startsActive;
		m_Started = true;
	}

	// a click flips the value, unless the object's button is disabled
	void OnClick()
	{
		UIButton btn = GetComponent<UIButton>();
		if (btn == null || btn.isEnabled) value = !value;
	}
}

public static class NGUITools
{
	// both ends included
	public static int RandomRange(int min, int max)
	{
		return Random.Range(min, max + 1);
	}
}
