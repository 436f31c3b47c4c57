// Stand-in for NGUI's widgets: only the members that the game's scripts call. They hold their
// state and draw nothing; the host prints what changed.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;
    public bool isEnabled = true;
}

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UISprite : MonoBehaviour
{
    public string spriteName = "";
    public Color color = Color.white;
    public float alpha = 1f;
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition()
    {
    }
}

public static class NGUITools
{
    public static float soundVolume = 1f;
}
