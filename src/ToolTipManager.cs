/*
 * Keeps at most one tooltip window on screen, built from plain text or from a storage entry looked
 * up by sid in GameData JSON. Every public show method funnels into ShowToolTip. ShowToolTip
 * replaces any earlier tip, sets sprite flips and depths, and places the window at offset scaled
 * by parSize from the parent. The Auto variants show the tip once and measure its background
 * against globalParent's UIRect corners. When it spills past the left or top edge, they rebuild it
 * with different flips. The current tip reference is cleared by destroyHandler when the window
 * raises DestroyEvent.
 */
using System;
using System.Text;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ToolTipManager : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake, so it is null until some ToolTipManager has awoken, and the last one to
	/// awake wins.
	/// </summary>
	public static ToolTipManager instance;
	public GameObject ToolTipWindow;
    /// <summary>
    /// The single live tooltip. It is set to null by destroyHandler, or directly just before a
    /// flipped rebuild.
    /// </summary>
    private ToolTipWindow tip;
	private float _showTime;

	/// <summary>
	/// Lifetime for the next tooltip only. ShowToolTip copies it into the window and then resets it
	/// to 2, so a caller must set it right before each show that needs another value. It is 0
	/// before the first show.
	/// </summary>
	public float showTime{
		get{
			return _showTime;
		}
		set{
			_showTime = value;
		}
	}

	void Awake() {
		instance = this;
	}

    public void ShowToolTipBySid(GameObject parent, string sid, Vector2 parSize, Vector2 offset, bool flip = false, bool flipTop = false, int maxCharInLine = -1) {	
		
		// A missing sid or title throws out of this method, since it has no try/catch of its own.
		JsonData data = GameData.instance.jsonData["storage"][sid];
        string text= data["title"].ToString()+"\n";

		// An entry with mtype "4" and a collection lists the collection's visible item titles
		// instead of a description. An mtype "4" entry without a collection shows only its title
		// and newline.
		if(data.Keys.Contains("mtype")){
			if(data["mtype"].ToString() == "4"){
				if(data.Keys.Contains("collection")){
					string cid = data["collection"].ToString();
					JsonData cIndex = GameData.instance.jsonData["collectionIndex"][cid];
					JsonData storage = GameData.instance.jsonData["storage"];
					List<string> names = new List<string>();

					for(int i = 0; i < cIndex.Count; i++){
						// Skips ids that are absent from storage and items whose visible field is
						// "0".
						if(!storage.Keys.Contains(cIndex[i].ToString()) || storage[cIndex[i].ToString()]["visible"].ToString() == "0")continue;
						names.Add( storage[cIndex[i].ToString()]["title"].ToString() );
					}
					// Because the list is shuffled before the length cut below, which names
					// survive the cut varies from call to call.
					this.Shuffle(names);

					StringBuilder sb = new StringBuilder();
					sb.Append(Lang.localeDictionary["flash:1383041279569"]);
					for(int i = 0; i < names.Count; i++){
						sb.Append(names[i]);
						// The limit is checked after appending, so the text can pass 100
						// characters by one name. For example, if a name brings the length to 104,
						// the loop stops there with no trailing comma.
						if(sb.Length > 100)break;
						if(i+1 < names.Count)sb.Append(", ");
					}
					text += sb.ToString();
				}
			}else{
				text += data["description"].ToString();
			}
		}else{
		   text += data["description"].ToString();
		} 
		
        this.ShowToolTip(parent, text, parSize, offset, flip, flipTop, maxCharInLine);
    }

	/// <summary>
	/// In-place Fisher–Yates: n walks down from Count-1 to 1, and list[n] is swapped with a random
	/// index in 0..n. Lists with 0 or 1 items are left unchanged.
	/// </summary>
	private void Shuffle <T>(List<T> list) {
		System.Random rnd = new System.Random();
		int n = list.Count;
		while(n > 1){
			n--;
			int k = rnd.Next(n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
	
	/// <summary>
	/// Starts with the side flip, which makes the tip extend to the left of the anchor. If the
	/// background then passes globalParent's left edge, the tip is rebuilt unflipped. If
	/// needFliptop is set and the tip passes the top edge, it is rebuilt flipped vertically.
	/// </summary>
	public void ShowToolTipBySidAuto(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset, bool needDescription = true, int maxCharInLine = -1, bool needFliptop = false) {
        try {
			JsonData data = GameData.instance.jsonData["storage"][sid];

			string text = data["title"].ToString();
			bool flipSide = true;
			bool flipTop = false;

			if(needDescription) {
				text += "\n";
				text += data["description"].ToString();
			}

			this.ShowToolTip(parent, text, parSize, offset, flipSide, flipTop, maxCharInLine);
			UIRect rect = globalParent.GetComponent<UIRect>();
			if(rect != null) {
				// Bounds are taken in globalParent space so they compare directly with its
				// localCorners, where 0 is bottom-left and 2 is top-right.
				Bounds bounds = this.tip.background.CalculateBounds(globalParent.transform);
				if(bounds.min.x < rect.localCorners[0].x) {
					flipSide = false;
				}
				if (needFliptop){
					if(bounds.max.y > rect.localCorners[2].y) {
						flipTop = true;
					}
				}
				// The old tip is destroyed at once and tip is nulled. Otherwise ShowToolTip would
				// find a tip under the same parent and return without rebuilding.
				if(flipTop || !flipSide) {
                    DestroyImmediate(this.tip.gameObject);
                    this.tip = null;
					this.ShowToolTip(parent, text, parSize, offset, flipSide, flipTop, maxCharInLine);
				}
			}
        } catch(Exception e) {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }

	
	/// <summary>
	/// The first attempt always uses the side flip and no top flip. The flipSide and flipTop
	/// arguments are applied only on the rebuild after a left-edge overflow.
	/// </summary>
	public void ShowToolTipMessage(GameObject globalParent, GameObject parent, string message, Vector2 parSize, Vector2 offset, bool flipSide = false, bool flipTop = false) {
		
		string text = message;
		
		this.ShowToolTip(parent, text, parSize, offset, true, false, -1);
		
		UIRect rect = globalParent.GetComponent<UIRect>();
		// Without a UIRect on globalParent no overflow check is made, and the first tip stays as
		// shown.
		if(rect == null)return ;

		Bounds bounds = this.tip.background.CalculateBounds(globalParent.transform);

		
		if(!(bounds.min.x < rect.localCorners[0].x)) {
			return; //всё ок
		}
			
		DestroyImmediate(this.tip.gameObject);
		this.tip = null;
		this.ShowToolTip(parent, text, parSize, offset, flipSide, flipTop, -1);	
	}
	
	
	public void ShowToolTipBySidAutoTitle(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset) {
        try {
			JsonData data = GameData.instance.jsonData["storage"][sid];

			// Shows only the title, padded with spaces, and checks only the left edge.
			string text = "  " + data["title"].ToString() + " ";
			bool flipSide = true;

			this.ShowToolTip(parent, text, parSize, offset, flipSide, false, -1);
			UIRect rect = globalParent.GetComponent<UIRect>();
			if(rect != null) {
				Bounds bounds = this.tip.background.CalculateBounds(globalParent.transform);
				if(bounds.min.x < rect.localCorners[0].x) {
					DestroyImmediate(this.tip.gameObject);
					this.tip = null;
					this.ShowToolTip(parent, text, parSize, offset, false, false, -1);
				}
			}
        } catch(Exception e) {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }

    public void ShowToolTipBySidAutoDescription(GameObject globalParent, GameObject parent, string sid, Vector2 parSize, Vector2 offset, int maxCharInLine = 18) {
        try {
            JsonData data = GameData.instance.jsonData["storage"][sid];
            string text = data["description"].ToString();
            bool flipSide = true;
            bool flipTop = false;

            // An empty description shows nothing and leaves any current tooltip in place, because
            // this return comes before ShowToolTip hides it.
            if(string.IsNullOrEmpty(text)) {
                return;
            }

            this.ShowToolTip(parent, text, parSize, offset, flipSide, flipTop, maxCharInLine);
            UIRect rect = globalParent.GetComponent<UIRect>();
            if(rect != null) {
                Bounds bounds = this.tip.background.CalculateBounds(globalParent.transform);
                if(bounds.min.x < rect.localCorners[0].x) {
                    flipSide = false;
                }
                // Unlike ShowToolTipBySidAuto, the top-edge check here always runs.
                if(bounds.max.y > rect.localCorners[2].y) {
                    flipTop = true;
                }
                if(flipTop || !flipSide) {
                    DestroyImmediate(this.tip.gameObject);
                    this.tip = null;
                    this.ShowToolTip(parent, text, parSize, offset, flipSide, flipTop, maxCharInLine);
                }
            }
        } catch(Exception e) {
            Debug.LogError("ToolTipManager.ShowToolTipBySid: sid = " + sid + ". " + e.Message);
        }
    }

	/// <summary>
	/// Returns early if the current tip already sits under this parent, so repeated calls for the
	/// same anchor keep the existing window and text.
	/// </summary>
	public void ShowToolTip(GameObject parent, string text, Vector2 parSize, Vector2 offset, bool flipSide = false, bool flipTop = false, int maxCharInLine = -1) {
        try {
			
			if(this.tip != null && this.tip.transform.parent == parent.transform){
        		return;
			}
			
			// Any earlier tooltip, even one under another parent, is removed so only one is shown.
			this.HideToolTip();
            this.tip = NGUITools.AddChild(parent, this.ToolTipWindow).GetComponent<ToolTipWindow>();
            this.tip.lifeTime = showTime;
			showTime = 2f;
            this.tip.DestroyEvent += this.destroyHandler;
            // Passing -1 keeps the prefab's own maxCharInLine.
            if(maxCharInLine != -1) {
                this.tip.maxCharInLine = maxCharInLine;
            }
			// The background goes 50 above the parent's next free depth. The label's depth is
			// computed from the background's subtree afterwards, so it lands above the background.
			this.tip.background.depth = NGUITools.CalculateNextDepth(parent) + 50;
			this.tip.labelText.depth = NGUITools.CalculateNextDepth(this.tip.background.gameObject) + 50;
			// Flip mapping: side and top give Both, side only gives Horizontally, top only gives
			// Vertically, and neither leaves the prefab's flip untouched.
			if(flipSide) {
				if(flipTop) {
					this.tip.background.flip = UIBasicSprite.Flip.Both;
				} else {
					this.tip.background.flip = UIBasicSprite.Flip.Horizontally;
				}
			} else {
				if(flipTop) {
					this.tip.background.flip = UIBasicSprite.Flip.Vertically;
				}
			}
            this.tip.SetText(text);

            Vector3 pos = this.tip.transform.localPosition;

			// A side flip shifts the tip left by its background width minus 80. For example,
			// offset.x 0.5, parSize.x 100 and width 200 give pos.x += 50 - 200 + 80 = -70.
			if(flipSide) {
				pos.x += offset.x * parSize.x - this.tip.background.width + 80;
			} else {
				pos.x += offset.x * parSize.x;
			}
            // The label is nudged 15 units right on every build.
            this.tip.labelText.gameObject.transform.localPosition += new Vector3(15, 0, 0);
			// A top flip moves the tip down by its background height, and moves the label by half
			// its current y. For example, offset.y 1, parSize.y 40 and height 60 give pos.y +=
			// -20.
			if(flipTop) {
				pos.y += offset.y * parSize.y - this.tip.background.height;
				this.tip.labelText.gameObject.transform.localPosition += new Vector3(0, this.tip.labelText.gameObject.transform.localPosition.y / 2, 0);
			} else {
				pos.y += offset.y * parSize.y;
			}
			this.tip.transform.localPosition = pos;
			
        } catch(Exception e) {
            // A failure part-way through destroys the half-built window rather than leaving it
            // unpositioned on screen.
            if(this.tip != null) {
				Destroy(this.tip.gameObject);
			}
			Debug.LogError("ToolTipManager.ShowToolTip: " + e.Message);
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame. tip is not nulled here; that is left to
    /// destroyHandler through the window's DestroyEvent.
    /// </summary>
    public void HideToolTip() {
        if(this.tip != null) {
			Destroy(this.tip.gameObject);			
		}
    }

    private void destroyHandler(object sender, EventArgs e) {
        this.tip = null;
    }
}
