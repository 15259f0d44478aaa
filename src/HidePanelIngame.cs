using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds an image and a text reference; Start and Update do nothing.
/// </summary>
public class HidePanelIngame : MonoBehaviour
{
    public Image img;
    public Text txt;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        


    }
}
