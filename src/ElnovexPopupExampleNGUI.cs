/*
 * Button handlers that show off the Elnovex popup managers. Each handler opens one kind of popup
 * through PopupManagerNGUI or GoodPopupManager, reaching the manager either by its instance field
 * or through ElnovexSingleton. The callback popups report the chosen button index or the typed
 * string back into statusText. The loading screen has no buttons and is closed by a delayed
 * HideLoadingScreen call.
 */
using UnityEngine;

using Elnovex;


public class ElnovexPopupExampleNGUI : MonoBehaviour
{
	/// <summary>
	/// Handed unchanged to ShowContextPopup in ContextPopupPressed as the images for the context
	/// popup's buttons.
	/// </summary>
	public Sprite[] contextSprites;		// There needs to be both a sprite and a sprite button on each button (replace with the right button when highlighted)

	/// <summary>
	/// Written only by the callbacks of the three-button, input and context popups, so it must be
	/// assigned before any of those popups is answered.
	/// </summary>
	public UILabel statusText;			// Used at the end of popup examples to show feedback to the user

	// Simple OK dialog
	public void SimpleOKPressed()
	{
		PopupManagerNGUI.instance.ShowPopup("This is a simple popup with one button.");
	}

	// Simple One Button with label overridden
	public void OneButtonCustomPressed()
	{
        GoodPopupManager.instance.ShowErrorPopup("No internet connection!", "Reconnect", null);

    }
    
    // Simple input dialog
    public void HighlightPressed()
	{
		GoodPopupManager.instance.ShowInputPopup("Input your cellphone number", "Ok", "type name here", string.Empty, null);

    }

    // Popup with Notification
    public void OneButtonWithCallbackPressed()
	{
        GoodPopupManager.instance.ShowNotificationPopup("notification-popup-levelup", "You've Leveled Up", 2.0f, string.Empty);

    }

    // Achievement notification
    public void TwoButtonPressed()
	{
        ElnovexSingleton<Elnovex.GoodPopupManager>.instance.ShowNotificationPopup("notification-popup-achievement", "Fastest Time", 2.0f, "blitz00");

    }
    
    // three button dialog with callback
    public void ThreeButtonPressed()
	{
		// The callback gives indexes 0 and 1 their own messages and treats any other index as item
		// 2.
		PopupManagerNGUI.instance.ShowPopup("This is a two button popup with a callback after the user presses a button.", "Yes", "No", "Never Again",
		                                    (int responseIndex) =>
		                                    {
												if(responseIndex == 0)
												{
													statusText.text = "User selected item 0 on the Three Button Popup";
												}
												else if(responseIndex == 1)
												{
													statusText.text = "User selected item 1 on the Three Button Popup";
												}
												else // responseIndex == 2
												{
													statusText.text = "User selected item 2 on the Three Button Popup";
												}
                                            }
		                                   );
    }
    
    // Simple input
    public void InputPopupPressed()
	{
		// The callback adds the string it receives to a fixed prefix and shows the result in
		// statusText.
		Elnovex.PopupManagerNGUI.instance.ShowInputPopup("For input popups, you can provide placeholder text when there is nothing in the input field.\n\nAlternately, you can provide default input text.", "Placeholder text", string.Empty, "Submit",
								(string responseStr) => 
								{
									statusText.text = "User input the string: " + responseStr;
								}
		                       );
    }

    // Loading Screen popup
    public void LoadingScreenPressed()
	{
        ElnovexSingleton<Elnovex.PopupManagerNGUI>.instance.ShowLoadingScreen("Loading screens are just popups with no buttons and nothing for the user to interact with.\n\nThey must be closed manually with a HidePopup call.\n\nThis one will hide after 3 seconds.");

        // Invoke finds HideLoadingScreen by its name, so renaming that method stops the loading
        // screen from closing after 3 seconds without any error.
        Invoke("HideLoadingScreen", 3.0f);
    }

    /// <summary>
    /// Private, and called in this class only through the string passed to Invoke in
    /// LoadingScreenPressed.
    /// </summary>
    void HideLoadingScreen()
	{
        ElnovexSingleton<Elnovex.PopupManagerNGUI>.instance.HidePopup();
    }

    // Context popup
    public void ContextPopupPressed(RectTransform rt)
	{
        ElnovexSingleton<Elnovex.PopupManagerNGUI>.instance.ShowContextPopup(rt, contextSprites, 
        		(int responseIndex) => 
        		{
					// Only indexes 0 and 1 change statusText; any other index leaves it as it was.
					if(responseIndex == 0)
					{
						statusText.text = "User selected item 0 on the Context Popup";
					}
					else if(responseIndex == 1)
					{
						statusText.text = "User selected item 1 on the Context Popup";
					}
				}
        	);
    }
}
