// Stand-in for PixelStylizerCamera (Pixel Stylizer asset): the retro pixel camera effect; renders nothing.
using UnityEngine;

/// <summary>Camera effect switched with <c>enabled</c>; draws nothing here.</summary>
public class PixelStylizerCamera : MonoBehaviour
{
}
