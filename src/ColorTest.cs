using UnityEngine;

/// <summary>
/// Holds a colour and a flag with no behaviour of its own.
/// </summary>
public class ColorTest : MonoBehaviour {
    public Color mColor;
    public bool Switch;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
