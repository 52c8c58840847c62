/*
 * Shows fade progress by setting the alpha of a single Image's colour.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フェードコントロールするためのコンポーネント
/// </summary>
public class FadeController : MonoBehaviour
{
	public FadeMode fadeMode;

	[SerializeField]
    private Image _image;
	private Color _color;

	/// <summary>
	/// 色をセットする
	/// </summary>
	/// <param name="color"></param>
	public void SetColor(Color color)
	{
		_color = color;
	}

	/// <summary>
	/// フェードの進行状態を変更する。0.0f~1.0fの値を入れる
	/// </summary>
	public float slider
	{
		set
		{
			// FadeOut uses the value as alpha and FadeIn inverts it; 0.25 gives alpha 0.25 when
			// fading out and 0.75 when fading in.
			_color.a = fadeMode == FadeMode.FadeOut ? value : 1f - value;
			_image.color = _color;
		}
	}

	void Awake()
	{
		_color = _image.color;
	}
}
