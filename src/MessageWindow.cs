/*
 * Shows quest text either as a one-speaker monolog panel or as a two-speaker dialog, filling
 * portraits, titles and speech from the quest JSON in GameData and the Lang locale table.
 * InitializeMonolog reads the quest's description and calls InitializeSpriteAndRect, which picks
 * the portrait and title from the quest's "character" field. InitializeDialog is a coroutine that
 * reveals the portrait backing, then the speech background, then for most quests a second speaker,
 * with its text from InitializeText. The continue buttons are hidden at the start and turned back
 * on by Invoke just after the last 0.5 s scale-in. Click hides the whole window object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class MessageWindow : Window 
{
	public GameObject dialog;
	public GameObject firstDialog;
	public GameObject secondDialog;
	public GameObject tutorialTapText;

	public GameObject firstDialogButton;
	public GameObject secondDialogButton;
	
	public UIWidget dialogFirstBackground;
	public UIWidget dialogSecondBackground;
	
	public UISprite firstSprite;
	public UISprite secondSprite;
	
	public GameObject firstBack;
	public GameObject secondBack;
	
	public UILabel firstTitleLabel;
	public UILabel secondTitleLabel;
	
	public UILabel firstDialogLabel;
	public UILabel secondDialogLabel;
	
	public GameObject monolog;
	public GameObject monologButton;
	public UIWidget monologBackground;
	public UIWidget spriteBacking;
	public UISprite monologSprite;
	public UILabel monologTitleLabel;
	public UILabel monologLabel;
	
	static private Dictionary<string, int> eid;

	/// <summary>
	/// Called only by name through Invoke, so the method name must keep matching the string passed
	/// there; the same holds for the two methods below.
	/// </summary>
	public void TurnOnMonologBttn()
	{
		NGUITools.SetActive(monologButton,true);	
	}
	
	public void TurnOnFirstBttn()
	{
		NGUITools.SetActive(firstDialogButton,true);
	}

	public void TurnOnSecondBttn()
	{
		NGUITools.SetActive(secondDialogButton,true);
	}
	
	/// <summary>
	/// The id is converted to a string because quests in the JSON are keyed by string.
	/// </summary>
	public void InitializeMonolog(int questId)
	{
		SoundManager.Instance.PlaySingle("WindowOpen");
		JsonData newQuest = GameData.instance.jsonData["quests"][questId.ToString()];

		// The button is hidden first and shown again by TurnOnMonologBttn 0.505 s later, just
		// after the 0.5 s scale-in ends.
		NGUITools.SetActive(monologButton,false);
		NGUITools.SetActive(monolog,true);
		NGUITools.SetActive(dialog,false);
		
		InitializeSpriteAndRect(questId.ToString());	

		monologLabel.text = newQuest["description"].ToString();
		// iTween.ScaleFrom animates from zero back to the current scale, so scales are reset to
		// one first; otherwise a scale left by an earlier open would become the target size.
		spriteBacking.transform.localScale = Vector3.one; 
		monologSprite.transform.localScale = Vector3.one; 
		monologBackground.transform.localScale = Vector3.one; 
		iTween.ScaleFrom(monologBackground.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
		Invoke("TurnOnMonologBttn",0.505f);
	}
	
	/// <summary>
	/// Returns IEnumerator and must be run with StartCoroutine. Quest ids 0 and 95 show one speaker
	/// plus a tap hint; any other id plays the full two-speaker sequence.
	/// </summary>
	public IEnumerator InitializeDialog(int questId)
	{
		SoundManager.Instance.PlaySingle("WindowOpen");
		
		// Resets the root scale, which a previous tween may have left at something other than one.
		if(transform.localScale != Vector3.one)
		{
			transform.localScale = Vector3.one;
		}
		
		if(questId == 0 || questId == 95)
		{
			// Only quest 0 sets the first portrait and title; for 95 they stay as an earlier call
			// left them.
			if (questId == 0) 
			{
				firstSprite.spriteName = "HeadPrince2";
				// Free lets MakePixelPerfect apply the sprite's native size; BasedOnHeight then
				// makes the 235 height drive the size, with the width following the native aspect
				// ratio.
				firstSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
                firstSprite.MakePixelPerfect();
                firstSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				firstSprite.SetDimensions(10, 235);
				// An x scale of -1 mirrors the portrait horizontally.
				firstSprite.transform.localScale = new Vector3(-1, 1, 1);
				firstSprite.transform.localPosition = new Vector3(1,55.12f,0);
				firstTitleLabel.text = Lang.localeDictionary["storage:162:title"];
			}
			
			// Both buttons stay hidden until TurnOnFirstBttn runs after the animations.
			NGUITools.SetActive(firstDialogButton,false);	
			NGUITools.SetActive(secondDialogButton,false);	
			
			NGUITools.SetActive(monolog,false);
			NGUITools.SetActive(dialog,true);
			NGUITools.SetActive(firstDialog,true);	
			NGUITools.SetActive(secondDialog,false);	
			NGUITools.SetActive(tutorialTapText,true);	
			
			tutorialTapText.GetComponent<UILabel>().text = Lang.localeDictionary["flash:1449657394474"]; 	
			// InitializeText has first-window text for both 0 and 95.
			firstDialogLabel.text = InitializeText(1, questId);

			NGUITools.SetActive(firstBack.gameObject,true);
			NGUITools.SetActive(dialogFirstBackground.gameObject,false);
			
			firstBack.transform.localScale = Vector3.one;
			iTween.ScaleFrom(firstBack.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			// Waits 0.4 s, less than the 0.5 s tween, so the speech background starts growing
			// before the backing has finished.
			yield return new WaitForSeconds(0.4f);
			
			NGUITools.SetActive(dialogFirstBackground.gameObject,true);
			dialogFirstBackground.transform.localScale = Vector3.one;
			iTween.ScaleFrom(dialogFirstBackground.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			
			Invoke("TurnOnFirstBttn",0.505f);
		}
		else 
		{
			// Here the portrait is not mirrored, so the x scale is set back to 1 in case the
			// quest-0 path flipped it.
			firstSprite.spriteName = "HeadPrincess2";
			firstSprite.transform.localScale = new Vector3(1, 1, 1);
			firstSprite.transform.localPosition = new Vector3(-7.2f,56.8f,0);
			firstSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            firstSprite.MakePixelPerfect();
            firstSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			firstSprite.SetDimensions(10, 235);
			
			firstTitleLabel.text = Lang.localeDictionary["storage:163:title"];
			
			NGUITools.SetActive(firstDialogButton,false);	
			NGUITools.SetActive(secondDialogButton,false);
			
			NGUITools.SetActive(monolog,false);
			NGUITools.SetActive(dialog,true);
			NGUITools.SetActive(firstDialog,true);	
			NGUITools.SetActive(secondDialog,false);	
			
			NGUITools.SetActive(firstBack.gameObject,true);
			NGUITools.SetActive(dialogFirstBackground.gameObject,false);
			
			firstBack.transform.localScale = Vector3.one;
			iTween.ScaleFrom(firstBack.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			yield return new WaitForSeconds(0.5f);
			
			// The text is set while the speech background is still hidden, so it never shows
			// before its background.
			firstDialogLabel.text = InitializeText(1, questId);
			
			// The first button stays off in this path; only the second button is turned on at the
			// end.
			NGUITools.SetActive(firstDialogButton.gameObject,false);
			NGUITools.SetActive(dialogFirstBackground.gameObject,true);
			
			dialogFirstBackground.transform.localScale = Vector3.one;
			iTween.ScaleFrom(dialogFirstBackground.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			
			yield return new WaitForSeconds(0.5f);

			// The second speaker starts only after the first background's 0.5 s scale-in has
			// finished.
			NGUITools.SetActive(secondDialog,true);	
			NGUITools.SetActive(secondBack.gameObject,true);
			NGUITools.SetActive(dialogSecondBackground.gameObject,false);

			secondBack.transform.localScale = Vector3.one;
			iTween.ScaleFrom(secondBack.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			yield return new WaitForSeconds(0.5f);
			
			secondDialogLabel.text = InitializeText(2, questId);
			// The second speaker's title uses the same key as the first speaker's title on quest
			// 0.
			secondTitleLabel.text = Lang.localeDictionary["storage:162:title"];
			NGUITools.SetActive(dialogSecondBackground.gameObject,true);

			dialogSecondBackground.transform.localScale = Vector3.one;
			iTween.ScaleFrom(dialogSecondBackground.gameObject, iTween.Hash("scale",Vector3.zero,"time",0.5f));
			Invoke("TurnOnSecondBttn",0.505f);
		}
	}
	
	/// <summary>
	/// Deactivates the GameObject directly instead of calling CloseWindow.
	/// </summary>
	public override void Click() 
    {
		SoundManager.Instance.PlaySingle("Click");
		NGUITools.SetActive(this.gameObject, false);
    }
	
	/// <summary>
	/// window is 1 for the first speech bubble and 2 for the second. Text exists for window 1 on
	/// quests 0 and 95 and for both windows on 90 through 94; any other pair, for example (2, 0),
	/// returns string.Empty.
	/// </summary>
	public string InitializeText(int window, int questId)
	{
		if(window == 1 && questId == 0)
		{
			return Lang.localeDictionary["flash:1412586827063"].ToString();	
		}
		else if(window == 1 && questId == 90)
		{
			return Lang.localeDictionary["flash:1412586846385"].ToString();	
		}
		else if(window == 2 && questId == 90)
		{
			return Lang.localeDictionary["flash:1412587086820"].ToString();	
		}
		else if(window == 1 && questId == 91)
		{
			return Lang.localeDictionary["flash:1412587105954"].ToString();
		}
		else if(window == 2 && questId == 91)
		{
			return Lang.localeDictionary["flash:1412587116523"].ToString();
		}
		else if(window == 1 && questId == 92)
		{
			return Lang.localeDictionary["flash:1412587129583"].ToString();
		}
		else if(window == 2 && questId == 92)
		{
			return Lang.localeDictionary["flash:1412587156479"].ToString();
		}
		else if(window == 1 && questId == 93)
		{
			return Lang.localeDictionary["flash:1412587175126"].ToString();
		}
		else if(window == 2 && questId == 93)
		{
			return Lang.localeDictionary["flash:1412587193487"].ToString();
		}
		else if(window == 1 && questId == 94)
		{
			return Lang.localeDictionary["flash:1412587205855"].ToString();
		}
		else if(window == 2 && questId == 94)
		{
			return Lang.localeDictionary["flash:1412587221182"].ToString();
		}
		else if(window == 1 && questId == 95)
		{
			return Lang.localeDictionary["flash:1412587235047"].ToString();
		}
		return string.Empty;
	}

	/// <summary>
	/// Each handled character uses the same Free, MakePixelPerfect, BasedOnHeight sequence as the
	/// dialog portraits, with its own height and offset. Characters "7", "8" and any unlisted value
	/// change nothing, so the monolog keeps the previous portrait and title.
	/// </summary>
	public void InitializeSpriteAndRect(string questId)
	{
		string newQuest = questId;
		switch(GameData.instance.jsonData["quests"][newQuest]["character"].ToString()) 
		{
			case "1":
				monologSprite.spriteName = "HeadLumios";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,192);
				monologSprite.transform.localPosition = new Vector3(-433.11f,2f,0);
				monologTitleLabel.text = Lang.localeDictionary["flash:1382952379733"];
			break;
			
			case "2":
				monologSprite.spriteName = "MinionIco";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,204);
				monologSprite.transform.localPosition = new Vector3(-422f,6.5f,0);
				monologTitleLabel.text = Lang.localeDictionary["flash:1409671213710"];
			break;
			
			case "3":
				monologSprite.spriteName = "HeadDragon";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,276);
				monologSprite.transform.localPosition = new Vector3(-422f,43.5f,0);
				monologTitleLabel.text = Lang.localeDictionary["personages:3:name"];
			break;

			case "4":
				monologSprite.spriteName = "EngineerIco";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,213);
				monologSprite.transform.localPosition = new Vector3(-402.7f,5.3f,0);
				monologTitleLabel.text = Lang.localeDictionary["personages:4:name"];
			break;
			
			case "5":
				monologSprite.spriteName = "HeadPriscilla";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,247);
				monologSprite.transform.localPosition = new Vector3(-412.17f,31.3f,0);
				monologTitleLabel.text = Lang.localeDictionary["personages:5:name"];
			break;
			
			case "6":
				monologSprite.spriteName = "HeadHastur";
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
				monologSprite.MakePixelPerfect();
				monologSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
				monologSprite.SetDimensions(10,211);
				monologSprite.transform.localPosition = new Vector3(-442.5f,10.8f,0);
				monologTitleLabel.text = Lang.localeDictionary["personages:6:name"];
			break;
			
			case "7":
			
			break;
			
			case "8":
			
			break;
		}
	}
}
