using UnityEngine;

/// <summary>
/// A requirement shown as one line: icon, title and whether it is met.
/// </summary>
public interface IRequirement
{
    Sprite Icon { get; }
    string Title { get; }
    bool RequirementMeet { get; }
}
