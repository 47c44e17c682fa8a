using UnityEngine;

/// <summary>
/// One district page of the stage select map: what the district popup shows while the page is
/// the current one.
/// </summary>
public class PagePointManager : MonoBehaviour
{
	public string districtName;
	public string districtDescription;
	public Sprite districtImage;
}
