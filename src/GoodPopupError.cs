/*
 * An empty GoodPopupWindow subclass that gives this popup kind its own type.
 */
using UnityEngine;

public class GoodPopupError : GoodPopupWindow
{

}
