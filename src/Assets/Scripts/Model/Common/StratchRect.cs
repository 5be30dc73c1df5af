using UnityEngine;

/// <summary>
/// Rect를 이용하여 NGUI 스타일 지정을 할 수 잇도록 확장하는 클래스
/// </summary>
public class StratchRect
{
    /// <summary>
    /// 고정 크기와 좌표중심 NGUI Rect 생성
    /// </summary>
    public static Rect CenterByFixedScale(float x, float y, float width, float height)
    {
        // x and y are fractions of the screen. The size uses GUIScaleX on both axes, so the aspect
        // ratio is kept. On an 800×480 screen, x = y = 0.5, size 100×50 and scale 2 give (300,
        // 190, 200, 100).
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y - height * PuzzleModel.GUIScaleX * 0.5f,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleX);
    }

    /// <summary>
    /// 고정 크기와 좌표중심 NGUI Rect 생성
    /// </summary>
    public static Rect CenterByFixedScale(float x, float y, Texture texture)
    {
        // Texture overloads pass the texture's pixel size as width and height.
        return CenterByFixedScale(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 고정 크기와 좌요중심 NGUI Rect 생성
    /// </summary>
    public static Rect LeftByFixedScale(float x, float y, float width, float height)
    {
        // x marks the left edge and y the vertical centre.
        return new Rect(
            Screen.width * x,
            Screen.height * y - height * PuzzleModel.GUIScaleX * 0.5f,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleX);
    }

    /// <summary>
    /// 고정 크기와 좌요중심 NGUI Rect 생성
    /// </summary>
    public static Rect LeftByFixedScale(float x, float y, Texture texture)
    {
        return LeftByFixedScale(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 고정 크기와 상단중심 NGUI Rect 생성
    /// </summary>
    public static Rect TopByFixedScale(float x, float y, float width, float height)
    {
        // y marks the top edge and x the horizontal centre.
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleX);
    }

    /// <summary>
    /// 고정 크기와 상단중심 NGUI Rect 생성
    /// </summary>
    public static Rect TopByFixedScale(float x, float y, Texture texture)
    {
        return TopByFixedScale(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 고정 크기와 하단중심 NGUI Rect 생성
    /// </summary>
    public static Rect BottomByFixedScale(float x, float y, float width, float height)
    {
        // The full scaled height is subtracted, so y marks the bottom edge.
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y - height * PuzzleModel.GUIScaleX,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleX);
    }

    /// <summary>
    /// 고정 크기와 하단중심 NGUI Rect 생성
    /// </summary>
    public static Rect BottomByFixedScale(float x, float y, Texture texture)
    {
        return BottomByFixedScale(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 고정 크기와 좌상단 NGUI Rect 생성
    /// </summary>
    public static Rect LeftTopByFixedScale(float x, float y, float width, float height)
    {
        // x and y mark the top-left corner.
        return new Rect(
            Screen.width * x,
            Screen.height * y,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleX);
    }

    /// <summary>
    /// 고정 크기와 좌상단 NGUI Rect 생성
    /// </summary>
    public static Rect LeftTopByFixedScale(float x, float y, Texture texture)
    {
        return LeftTopByFixedScale(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 좌표중심 NGUI Rect 생성
    /// </summary>
    public static Rect Center(float x, float y, float width, float height)
    {
        // Unlike the FixedScale variants, height uses GUIScaleY, so the shape stretches when the
        // two scales differ.
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y - height * PuzzleModel.GUIScaleY * 0.5f,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 좌표중심 NGUI Rect 생성
    /// </summary>
    public static Rect Center(float x, float y, Texture texture)
    {
        return Center(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 좌표중심 NGUI Rect 생성
    /// </summary>
    public static Rect Center(Vector2 v2, Texture texture)
    {
        return Center(v2.x, v2.y, texture.width, texture.height);
    }

    /// <summary>
    /// 좌요중심 NGUI Rect 생성
    /// </summary>
    public static Rect Left(float x, float y, float width, float height)
    {
        return new Rect(
            Screen.width * x,
            Screen.height * y - height * PuzzleModel.GUIScaleY * 0.5f,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 좌요중심 NGUI Rect 생성
    /// </summary>
    public static Rect Left(float x, float y, Texture texture)
    {
        return Left(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 우요중심 NGUI Rect 생성
    /// </summary>
    public static Rect Right(float x, float y, float width, float height)
    {
        // The full scaled width is subtracted, so x marks the right edge.
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX,
            Screen.height * y - height * PuzzleModel.GUIScaleY * 0.5f,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 우요중심 NGUI Rect 생성
    /// </summary>
    public static Rect Right(float x, float y, Texture texture)
    {
        return Right(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 상단중심 NGUI Rect 생성
    /// </summary>
    public static Rect Top(float x, float y, float width, float height)
    {
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 상단중심 NGUI Rect 생성
    /// </summary>
    public static Rect Top(float x, float y, Texture texture)
    {
        return Top(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 하단중심 NGUI Rect 생성
    /// </summary>
    public static Rect Bottom(float x, float y, float width, float height)
    {
        return new Rect(
            Screen.width * x - width * PuzzleModel.GUIScaleX * 0.5f,
            Screen.height * y - height * PuzzleModel.GUIScaleY,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 하단중심 NGUI Rect 생성
    /// </summary>
    public static Rect Bottom(float x, float y, Texture texture)
    {
        return Bottom(x, y, texture.width, texture.height);
    }

    /// <summary>
    /// 좌상단 NGUI Rect 생성
    /// </summary>
    public static Rect LeftTop(float x, float y, float width, float height)
    {
        return new Rect(
            Screen.width * x,
            Screen.height * y,
            width * PuzzleModel.GUIScaleX,
            height * PuzzleModel.GUIScaleY);
    }

    /// <summary>
    /// 좌상단 NGUI Rect 생성
    /// </summary>
    public static Rect LeftTop(float x, float y, Texture texture)
    {
        return LeftTop(x, y, texture.width, texture.height);
    }
}

/// <summary>
/// NGUI 스타일로 Vector2를 화면의 해상도에 맞게 생성하기 위한 클래스
/// </summary>
public class StratchVector2
{
    /// <summary>
    /// NGUI 스타일의 Vector2 생성
    /// </summary>
    public static Vector2 Center(float x, float y)
    {
        // Fractions become pixels: 0.5 on an 800-pixel width gives 400.
        return new Vector2(Screen.width * x, Screen.height * y);
    }

    /// <summary>
    /// NGUI 스타일의 Vector2 생성
    /// </summary>
    public static Vector2 Center(Vector2 v2)
    {
        return Center(v2.x, v2.y);
    }
}

/// <summary>
/// UnityGUI의 확장 클래스
/// </summary>
public class StratchGUI
{
    /// <summary>
    /// <para>버튼 확장(버튼이 Quad 표면에 있어 GUI가 나타나지 않는 문제 해결)</para>
    /// </summary>
    public static bool Button(Rect position, Texture image)
    {
        // The empty-label button only handles the click. The texture is drawn after it so that it
        // sits on top, and the click result still comes from GUI.Button.
        bool ret = GUI.Button(position, string.Empty);

        GUI.DrawTexture(position, image);

        return ret;
    }

    /// <summary>
    /// 터치에 의해 포인터가 Rect 범위 안에 들어오면 참을 돌려준다.
    /// </summary>
    private static bool IncludedRect(Rect pos, Vector2 v2)
    {
        // The edges are inclusive, so a touch exactly on the border counts as inside.
        return pos.xMin <= v2.x && v2.x <= pos.xMax &&
            pos.yMin <= v2.y && v2.y <= pos.yMax;
    }

    /// <summary>
    /// <para>버튼 확장(버튼이 Quad 표면에 있어 GUI가 나타나지 않는 문제 해결)</para>
    /// <para>상태에 따른 이미지 변경 (예: 인식 안되었을 경우, 터치되었을 경우)</para>
    /// </summary>
    public static bool Button(Rect position,
        Texture imageNormal, Texture imagePressed)
    {
        // The return value comes from this call whatever image is drawn below.
        bool ret = GUI.Button(position, string.Empty);

        // 터치중에만 확장 버튼을 사용할 수 있습니다.
        if (BaseMenu.GetTouchCount() == 1)
        {
            // 스크린 좌표를 GUI 좌표로 바꾼다.
            // 상단과 하단이 뒤집혀
            Vector2 pos = BaseMenu.GetTouchPosition(0);
            // Screen y grows upward and GUI y grows downward. On a 480-high screen, a touch at y
            // 400 becomes 80.
            pos.y = Screen.height - pos.y;

            // 터치된 상태에 따라 그림을 바꾼다
            Texture image = IncludedRect(position, pos)
				? imagePressed : imageNormal;
			
			// A null image draws nothing for this frame.
			if (null != image)
			{
                GUI.DrawTexture(position, image);
            }
        }
        // 터치중이 아니면 Normal 상태의 그림을 보인다.
        else if (null != imageNormal)
        {
            // With no touch or with two or more touches, the normal image is shown.
            GUI.DrawTexture(position, imageNormal);
        }

        return ret;
    }
}
