/*
 * Blocks weapons that arrive within a cone facing the shield's direction, or that hit a specific
 * named collider. Hits inside the cone also send throwable weapons back to their thrower. The
 * editor gizmo draws the two edges of the cone.
 */
using System.Collections;
using UnityEngine;

public class AbilityControlShield : AbilityControl
{
    [SerializeField] private Data.AbilityShield ability;

    public override IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        yield return StartCoroutine(base.Setup(controls, ability));

        this.ability = (Data.AbilityShield)ability;
    }

    public override bool DoCheckObject(Object obj, Collider2D otherCollider, Collider2D myCollider)
    {
        // obj must be an EIWeapon; the cast throws on any other type.
        EIWeapon weapon = (EIWeapon)obj;

        bool interception = false, angled = false;

        if(ability.IsEnabled && isEnabled)
        {
            // Check if interception should be made and if angle is correct
            Vector2 otherPosition = otherCollider.bounds.center;
            Vector2 myWorldPosition = myCollider.bounds.center;
            Vector2 direction = otherPosition - myWorldPosition;
            direction.Normalize();

            Debug.DrawRay(myCollider.bounds.center, direction, Color.green, 2);

            // The angle is measured between the configured direction and the direction from this
            // collider's center to the other's. With Angle 90, hits within 45 degrees either side
            // are intercepted.
            float angle = Mathf.Abs(Vector2.Angle(ability.Direction, direction));

            if (angle < ability.Angle * 0.5f)
            {
                interception = angled = true;
            }

            if (!interception)
            {
                // Outside the cone, a hit on the collider named ColliderName still counts, but it
                // does not set angled, so it is not reflected.
                interception = ability.UseSpecificCollider && ability.ColliderName.Equals(myCollider.name);
            }
        }

        // Make angled ranges return the projectile to its owner for a turnaround effect
        EIThrowableWeapon returnableProjectile = weapon as EIThrowableWeapon;

        // Only cone hits are returned, so named-collider blocks just stop the weapon.
        if (returnableProjectile != null && angled)
        {
            returnableProjectile.ReturnToSender();
        }
        
        return interception;
    }

    public override void Reset()
    {
        base.Reset();

        isEnabled = ability.IsEnabled;
    }

    private void OnDrawGizmosSelected()
    {
        Vector3 axis = new Vector3(0, 0, 1);
        // Both lines are drawn at half the angle either side of Direction, 2 units long and raised
        // 1 unit, giving the same cone DoCheckObject uses.
        Quaternion angleLeft = Quaternion.AngleAxis(ability.Angle * 0.5f, axis);
        Quaternion angleRight = Quaternion.AngleAxis(-ability.Angle * 0.5f, axis);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + new Vector3(0, 1), transform.position + angleLeft * ability.Direction * 2 + new Vector3(0, 1));
        Gizmos.DrawLine(transform.position + new Vector3(0, 1), transform.position + angleRight * ability.Direction * 2 + new Vector3(0, 1));
    }
}
