using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class GoodPopupWindow : MonoBehaviour {

	[SerializeField] protected UILabel bodyLabel;
	[SerializeField] protected UILabel titleLabel;
	[SerializeField] protected List<UIButton> buttons;
    public UnityEngine.Events.UnityAction OnExitAnimation;

	public string BodyText{
      set{
      	// The label may not be set in this case
      	if(bodyLabel == null) return;
      	bodyLabel.text = value;
      }
	}
	
	public string TitleText{
      set{
      	// The label may not be set in this case
      	if(titleLabel == null) return;
      	titleLabel.text = value;
      }
	}
	
	public List<UIButton> Buttons{
		get{
			// Falls back to every UIButton in the hierarchy when none are assigned; the found
			// order decides which is index 0.
			if(buttons == null || buttons.Count == 0){
				buttons = GetComponentsInChildren<UIButton>().ToList();
				Debug.Log("Button :" + buttons.Count);
			}
			return buttons;
		}
	}

    /// <summary> 
    /// Called through event in animation timeline
    /// <summary> 
    public void OnExitAnimationComplete()
    {
        Debug.Log("OneExitAnimationComplete");
        if (OnExitAnimation != null) OnExitAnimation();
    }

}
