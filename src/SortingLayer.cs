using UnityEngine;

public class SortingLayer : MonoBehaviour {
    public string sortingLayer;//Name of the sorting layer
    public int sortingIndex;//Index
	// Use this for initialization
	void Start () {
	    // Applied once at Start; later field edits have no effect.
	    GetComponent<Renderer>().sortingLayerName = sortingLayer;
        GetComponent<Renderer>().sortingOrder = sortingIndex;
	}
}
