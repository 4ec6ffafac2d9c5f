using UnityEngine;

/// <summary>
/// A UISprite drawn with a shader of its own, so one sprite of an atlas can be shown grey while
/// the others keep the atlas look.
/// </summary>
public class UIShaderSprite : UISprite
{
	public void ReapplyShader(Shader newShader)
	{
		shader = newShader;
	}
}
