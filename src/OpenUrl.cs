/*
 * Passes the Url field to Application.OpenURL whenever Open is called.
 */
using UnityEngine;

public class OpenUrl : MonoBehaviour
{
    public string Url;

    public void Open()
    {
        Application.OpenURL(Url);
    }
}
