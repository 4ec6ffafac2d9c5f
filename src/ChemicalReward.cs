/*
 * Shows the current level's reward as a grey sprite and a coloured copy whose fill grows with the
 * completed chemicals.
 */
using UnityEngine;
using System.Collections;

public class ChemicalReward : MonoBehaviour
{
	[SerializeField] private UI2DSprite colorSprite;
	[SerializeField] private UI2DSprite greySprite;
	private Sprite loadSprite;

	public int sid {get;private set;}

	public void Initialization()
	{
		// Levels 0 and 1 get their own sprite and sid; any other level uses the third.
		switch (EventsManager.Instance.ChemicalLaboratorySave.currentLvl)
		{
			case 0:
			 loadSprite = Resources.Load<Sprite>("BigSprites/Other/3579");
			 greySprite.sprite2D = loadSprite;
			 colorSprite.sprite2D = loadSprite;
			 sid = 3579;
			break;
			case 1:
			 loadSprite = Resources.Load<Sprite>("BigSprites/Other/3580");
			 greySprite.sprite2D = loadSprite;
			 colorSprite.sprite2D = loadSprite;
			 sid = 3580;
			break;

			default:
			 loadSprite = Resources.Load<Sprite>("BigSprites/Other/3581");
			 greySprite.sprite2D = loadSprite;
			 colorSprite.sprite2D = loadSprite;
			 sid = 3581;
			break;
		}
		Calculate();
		// This runs once: on the grey sprite's first render the handler unsubscribes itself and
		// swaps in the CustomGrayscale shader.
		greySprite.onRender += OnRender;
	}

	public void Add(float value)
	{
		// value is a percentage added over ten 0.1-second steps; 20 adds 0.02 per step and 0.2 in
		// all.
		StartCoroutine(AddToColb(value / 100f));
	}

	IEnumerator AddToColb(float value)
	{
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(0.1f);
			colorSprite.fillAmount += (value / 10f);
		}
	}

	private void Calculate()
	{
		ChemicalLaboratoryWindow win = WindowManager.instance.GetWindow<ChemicalLaboratoryWindow>();
		float temp = 0;

		// Sums persent over the first currentChemical queue entries; completed entries of 30 and
		// 20 give a fill of 0.5.
		for(int i = 0, k = EventsManager.Instance.ChemicalLaboratorySave.currentChemical; i < k; i++)
			temp += win.chemicalLaboratoryData.Level.chemicalsToComplete[i].persent;

		temp /= 100f;
		colorSprite.fillAmount = temp;
	}

	private void OnRender(Material mat)
	{
		greySprite.onRender -= OnRender;
		greySprite.shader = Shader.Find("CustomGrayscale");
		
	}
	public void Unload()
	{
		Resources.UnloadAsset(loadSprite);
	
	}

}
