/*
 * Asset that pairs an AttackEffect with a display name and a description template filled from the
 * effect's values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AttackEffect", menuName = "ScriptableObjects/Loot/Effects/AttackEffect", order = 1)]
public class SO_AttackEffect : ScriptableObject
{
    [field: SerializeField] public string Name { get; private set; }
    [field: SerializeField] private string Description { get; set; }
    [field: SerializeField] public AttackEffect Effect { get; private set; }

    public string GetInterpolatedDescription()
    {
        string interpolatedDescription = Description;

        // Every {float} is replaced: "Burns for {float}s" with a value of 3 gives "Burns for 3s".
        interpolatedDescription = interpolatedDescription.Replace("{float}", string.Format("{0}", Effect.FloatValue));
        interpolatedDescription = interpolatedDescription.Replace("{vec3}", string.Format("{0}", Effect.Vec3Value));

        return interpolatedDescription;
    }
}
