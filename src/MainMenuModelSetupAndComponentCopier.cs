/*
 * Editor tool for preparing a main-menu character model: ticking setupModel or applyCopy in the
 * inspector runs the matching routine once on the next Update, in edit mode as well as play mode.
 * SetupModel gives clothing children the CharacterItem component for their slot and hides
 * variants. ApplyCopy replaces this object's components with selected ones from prefabToCopy and
 * brings the prefab's headgear onto this model's head-top bone.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MainMenuModelSetupAndComponentCopier : MonoBehaviour
{
	/// <summary>
	/// Bone chain from the hips to the head-top joint; ApplyCopy looks it up under both this object
	/// and prefabToCopy.
	/// </summary>
	private const string HEADGEAR_PATH = "mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/mixamorig:HeadTop_End/";

	/// <summary>
	/// These flags act as inspector buttons and are cleared before their routine runs, so each tick
	/// triggers exactly one call.
	/// </summary>
	public bool setupModel;
	public bool applyCopy;
	public Transform prefabToCopy;

	void Update()
	{
		if (setupModel)
		{
			setupModel = false;
			SetupModel();
		}

		if (applyCopy)
		{
			applyCopy = false;
			ApplyCopy();
		}
	}

	/// <summary>
	/// Names decide the slot: "Pants" is lower body, "Shoes" is footgear except "Shoes_Upper", and
	/// "Torso" is upper body, tested in that order so a name matching two gets the first. A child
	/// that already has its component is skipped, so a rerun leaves it unchanged. When a component
	/// is added, any name other than the exact base name and not containing "Prem" loses its
	/// material and is hidden, while a child named exactly "Torso" stays visible.
	/// </summary>
	void SetupModel()
	{
		Transform[] children = StaticUtilities.GetFirstChildren<Transform>(this.transform, true);

		for (int i = 0, iLen = children.Length; i < iLen; i++)
		{
			GameObject child = children[i].gameObject;
			if (child.name.Contains("Pants")) // Lower body
			{
				if (child.GetComponent<CharacterItemLowerBody>() == null)
				{
					child.AddComponent<CharacterItemLowerBody>();
					if (child.name != "Pants" && !child.name.Contains("Prem"))
					{
						child.GetComponent<SkinnedMeshRenderer>().sharedMaterial = null;
						child.SetActive(false);
					}
				}
			}
			else if (child.name.Contains("Shoes") && child.name != "Shoes_Upper") // Footgear
			{
				if (child.GetComponent<CharacterItemFootgear>() == null)
				{
					child.AddComponent<CharacterItemFootgear>();
					if (child.name != "Shoes" && !child.name.Contains("Prem"))
					{
						child.GetComponent<SkinnedMeshRenderer>().sharedMaterial = null;
						child.SetActive(false);
					}
				}
			}
			else if (child.name.Contains("Torso")) // Upper body
			{
				if (child.GetComponent<CharacterItemUpperBody>() == null)
				{
					child.AddComponent<CharacterItemUpperBody>();
					if (child.name != "Torso" && !child.name.Contains("Prem"))
					{
						child.GetComponent<SkinnedMeshRenderer>().sharedMaterial = null;
						child.SetActive(false);
					}
				}
			}

			// "Prem" children keep their material in the checks above but are all hidden here,
			// after any slot or headgear component has been added.
			if (child.name.Contains("Prem_Headgear") && child.GetComponent<CharacterItemHeadgear>() == null)
			{
				child.AddComponent<CharacterItemHeadgear>();
			}
			if (child.name.Contains("Prem"))
			{
				child.SetActive(false);
			}
		}
	}

	void ApplyCopy()
	{
		#region validation

		if (prefabToCopy == null)
		{
			Debug.LogError("No object to copy from. Drag an object in the editor where it will copy components from");
			return;
		}

		#endregion

		#region remove all components from this object except the transform

		// DestroyImmediate is used because Destroy cannot run in edit mode; the Transform and this
		// script are kept so the object and the tool survive.
		List<Component> thisComponents = new List<Component>();
		GetComponents<Component>(thisComponents);
		for (int i = 0; i < thisComponents.Count; i++)
		{
			if (thisComponents[i] is Transform || thisComponents[i] is MainMenuModelSetupAndComponentCopier)
				continue;
			DestroyImmediate(thisComponents[i]);
		}

		#endregion

		#region get components from the target

		List<Component> targetComponents = new List<Component>();
		prefabToCopy.GetComponents<Component>(targetComponents);

		gameObject.name = prefabToCopy.gameObject.name;
		gameObject.tag = prefabToCopy.gameObject.tag;
		gameObject.layer = prefabToCopy.gameObject.layer;

		// Only Animation, Rigidbody, CapsuleCollider and CharacterCostumeLoader are copied; other
		// component types on the prefab are left behind.
		for (int i = 0; i < targetComponents.Count; i++)
		{
			if (targetComponents[i] is Transform || targetComponents[i] is MainMenuModelSetupAndComponentCopier)
				continue;
			
			if (targetComponents[i] is Animation)
			{
				StaticUtilities.AddComponent<Animation>(gameObject, (Animation)targetComponents[i]);
			}
			else if (targetComponents[i] is Rigidbody)
			{
				StaticUtilities.AddComponent<Rigidbody>(gameObject, (Rigidbody)targetComponents[i]);
			}
			else if (targetComponents[i] is CapsuleCollider)
			{
				StaticUtilities.AddComponent<CapsuleCollider>(gameObject, (CapsuleCollider)targetComponents[i]);
			}
			else if (targetComponents[i] is CharacterCostumeLoader)
			{
				StaticUtilities.AddComponent<CharacterCostumeLoader>(gameObject, (CharacterCostumeLoader)targetComponents[i]);
			} 
		}

		#endregion

		#region copy over and check if headgear exists

		Transform playerHeadgearRoot = transform.Find(HEADGEAR_PATH);
		Transform[] playerHeadgear = StaticUtilities.GetFirstChildren<Transform>(playerHeadgearRoot, true);

		Transform targetHeadgearRoot = prefabToCopy.Find(HEADGEAR_PATH);
		Transform[] targetHeadgear = StaticUtilities.GetFirstChildren<Transform>(targetHeadgearRoot, true);

		// Headgear is matched by name: an existing child gets the prefab's local transform, tag
		// and the default layer, while a missing one is cloned under this model's child named like
		// the prefab piece's parent bone.
		if (targetHeadgear.Length > 0)
		{
			for (int i = 0; i < targetHeadgear.Length; i++)
			{
				Transform match = CheckIfHasChild(playerHeadgear, targetHeadgear[i].name);
				if (match == null)
				{
					GameObject go = Instantiate(targetHeadgear[i].gameObject);
					go.transform.SetParent(StaticUtilities.FindDeepChild(transform, targetHeadgear[i].parent.name));
					StaticUtilities.CopyLocalTransformValues(go.transform, targetHeadgear[i]);
					// Instantiate appends "(Clone)" to the name; removing it lets a later copy
					// find this child by name.
					go.name = go.name.Replace("(Clone)", string.Empty);
					go.layer = 0; // 0 is default
				}
				else
				{
					// if found, just copy the values
					StaticUtilities.CopyLocalTransformValues(match, targetHeadgear[i]);
					match.gameObject.layer = 0; // 0 is default
					match.gameObject.tag = targetHeadgear[i].gameObject.tag;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// Linear search that returns the first child with exactly this name, or null when none
	/// matches.
	/// </summary>
	private Transform CheckIfHasChild(Transform[] children, string objectName)
	{
		for (int i = 0, iLen = children.Length; i < iLen; i++)
		{
			if (children[i].name == objectName)
				return children[i];
		}
		return null;
	}
}
