/*
 * Holds the first character-select screen's state. Lists of icons and detail panels are cleared
 * together, a placeholder display is hidden on the first selection, and drag or Q/E key input
 * spins every object in characterList. Touch handling follows the same thresholds as
 * CameraHolderController, but rotation subtracts d, so the characters turn the opposite way. Keys
 * rotate at the clamped maximum each frame they are held.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelectManager : MonoBehaviour {

    private Vector2 startPosition = Vector2.zero;
    private Vector2 currentPosition;
    private Vector3 currVelocity;
    private int direction;
    private Vector2 stationaryPosition;
    public static CharacterSelectManager instance;
    public List<GameObject> characterIcons;
    public List<GameObject> characterDetails;
	public GameObject[] characterList;
	public GameObject dummy;
	public Camera uiCamera;
    private bool isSelected;

	// Use this for initialization
	void Start () {

        if(instance == null)
        {
            instance = this;
        }

        ClearUnselectedCharacters();
		Debug.Log (SystemInfo.deviceUniqueIdentifier);
	}
	
	// Update is called once per frame
	void Update () {
        GetInput();
	}

    public void ClearUnselectedCharacters()
    {
        // characterDetails is indexed with the icon index, so both lists must line up, and details
        // needs at least as many entries as icons.
        for (int i = 0; i < characterIcons.Count; i++)
        {
            characterIcons[i].transform.FindChild("outline").gameObject.SetActive(false);
            characterDetails[i].gameObject.SetActive(false);
        }
    }

    public void ClearDefaultDisplay()
    {
        dummy.SetActive(false);
    }

	public void GetInput()
	{
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began)
			{
				
				stationaryPosition = startPosition = touch.position;
				direction = 0;
			}
			
			if (touch.phase == TouchPhase.Moved)
			{
				currVelocity = touch.position - startPosition;
				if (Mathf.Abs(currVelocity.x) > 50)
				{
					Rotate(currVelocity.x);
					
					if (currVelocity.x >= 0)
					{
						direction = 1;
					}
					else
					{
						direction = -1;
					}
				}
				
				if (direction == 1)
				{
					if (touch.position.x < (stationaryPosition.x - 20))
					{
						startPosition = stationaryPosition;
						direction = 0;
					}
				}
				
				else if (direction == -1)
				{
					if (touch.position.x > (stationaryPosition.x + 20))
					{
						startPosition = stationaryPosition;
						direction = 0;
					}
				}
			}
			
			if (touch.phase == TouchPhase.Stationary)
			{
				stationaryPosition = touch.position;
				if (Mathf.Abs(currVelocity.x) > 50 && direction != 0)
				{
					Rotate(currVelocity.x);
				}
			}
			
			if (touch.phase == TouchPhase.Ended)
			{
				direction = 0;
			}
		}


		// Keys apply on top of any touch rotation in the same frame. Q turns at the full negative
		// rate and E at the positive rate, so holding both cancels out.
		if (Input.GetKey(KeyCode.Q))
		{
			
			Rotate(-150);
		}
		
		if (Input.GetKey(KeyCode.E))
		{
			Rotate(150);
		}
	}

	void Rotate(float d)
	{
		
		Debug.Log("Rotate");
		
		for (int i = 0; i < characterList.Length; i++)
	     {
			//d 150 및 -150으로 회전속도 제한
			d = Mathf.Clamp(d, -150f, 150f);
			Vector3 rot = characterList[i].transform.rotation.eulerAngles;
			// Every character turns by the same angle about its own y axis.
			rot.y -= d * Time.fixedDeltaTime;
			characterList[i].transform.rotation = Quaternion.Euler(rot);
		}

	}
}
