/*
 * Surface-following controller like the auto-running one, except that the horizontal axis alone
 * sets speed, so the body moves along the ground only while a key is held. Update samples input
 * and places the main camera on world -z. FixedUpdate applies that input while any ground collider
 * is recorded, otherwise adds its own downward force, and steps the rotation. OnCollisionEnter
 * accepts a collider as ground only when all contacts lie below Centroid, then raycasts its
 * surface to set the new up orientation and moveDirection.
 */
using System.Collections.Generic;
using UnityEngine;

public class SellerioMoveKeys : GameBaseBehaviour
{
    private Vector3 Centroid { get { return transform.position + 0.2f * transform.up; } }

    public float moveSpeed = 5f;
    public float gravity = 9.81f;
    public float jumpSpeed = 3f;
    public float cameraDistance = 5f;

    /// <summary>
    /// Colliders touched with every contact below Centroid; the body counts as grounded while any
    /// remain.
    /// </summary>
    List<Collider> groundColliders = new List<Collider>();

    private void Update()
    {
        Camera.main.transform.position = transform.position + new Vector3(0f, 0f, -cameraDistance);
        Camera.main.transform.LookAt(transform.position);

        jumpNow = Input.GetAxis("Jump") > 0f;
        axisHorizontal = Input.GetAxis("Horizontal");
    }

    const float RotationSpeed = 180f; // grados por segundo
    bool rotating = false;
    float timeToRotate = 0f;
    float rotationTime = 0f;
    Vector3 moveDirection = new Vector3(1f, 0f, 0f);
    Quaternion fromRotation = Quaternion.identity;
    Quaternion targetRotation = Quaternion.identity;

    bool jumpNow = false;
    float axisHorizontal = 0f;

    private void FixedUpdate()
    {

        if (rotating)
        {
            // Once the elapsed time reaches timeToRotate, the rotation lands exactly on
            // targetRotation and stops.
            rotationTime += Time.fixedDeltaTime;
            if (rotationTime >= timeToRotate)
            {
                rotationTime = timeToRotate;
                rotating = false;
            }
            transform.rotation = Quaternion.Slerp(fromRotation, targetRotation, (rotationTime / timeToRotate));
        }

        if (groundColliders.Count > 0)
        {
            // Example: axis -1 with moveSpeed 5 gives 5 units/s against moveDirection; axis 0
            // gives zero, which halts the grounded body.
            Vector3 velocity = moveDirection * axisHorizontal * moveSpeed;
            if (jumpNow)
            {
                // Jump replaces only the y component, and the flag is cleared so one stored press
                // gives one jump.
                velocity.y = jumpSpeed;
                jumpNow = false;
            }
            var acceleration = velocity - rigidbody.velocity;
            rigidbody.AddForce(acceleration, ForceMode.VelocityChange);
        }
        else
        {
            GetComponent<Rigidbody>().AddForce(new Vector3(0f, -gravity * rigidbody.mass, 0f));
        }
    }

    void OnGUI()
    {
    }

    void OnCollisionEnter(Collision collision)
    {
        if (All(collision.contacts, IsDown))
        {
            groundColliders.Add(collision.collider);

            var averagePoint = Vector3.zero;
            var averageNormal = Vector3.zero;
            foreach (var contact in collision.contacts)
            {
                averagePoint += contact.point;
                averageNormal += contact.normal;
            }

            averagePoint /= collision.contacts.GetLength(0);
            averageNormal /= collision.contacts.GetLength(0);
            // Casting back from 10 units out along the averaged normal returns the collider's own
            // surface normal at the contact area.
            var ray = new Ray(averagePoint + 10f * averageNormal, -averageNormal);
            RaycastHit hitInfo;
            if (collision.collider.Raycast(ray, out hitInfo, Mathf.Infinity))
            {
                var normal = hitInfo.normal;
                if (Mathf.Abs(Vector3.Dot(normal, transform.up)) > 0.1f)
                {
                    fromRotation = transform.rotation;
                    targetRotation = Quaternion.FromToRotation(Vector3.up, normal);
                    // Already at the target, so the method returns before starting a rotation or
                    // changing moveDirection.
                    if (fromRotation == targetRotation)
                    {
                        return;
                    }

                    float angle = Quaternion.Angle(fromRotation, targetRotation);
                    // Example: 90 degrees at RotationSpeed 180 takes 0.5 s.
                    timeToRotate = Mathf.Abs(angle / RotationSpeed);
                    rotating = true;
                    rotationTime = 0f;
                    // For flat ground with normal (0,1,0), the cross product gives (1,0,0), the
                    // starting direction.
                    moveDirection = Vector3.Cross(normal, Vector3.forward);
                }
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
    }

    void OnCollisionExit(Collision collision)
    {
        // List.Remove does nothing for colliders that were never added as ground.
        groundColliders.Remove(collision.collider);
    }

    bool IsUp(Vector3 point)
    {
        var centroidToPoint = point - Centroid;
        return Vector3.Dot(transform.up, centroidToPoint) > 0f;
    }

    bool IsDown(Vector3 point)
    {
        var centroidToPoint = point - Centroid;
        return Vector3.Dot(transform.up, centroidToPoint) < 0f;
    }

    bool IsRight(Vector3 point)
    {
        var centroidToPoint = point - Centroid;
        return Vector3.Dot(transform.right, centroidToPoint) > 0f;
    }

    bool IsLeft(Vector3 point)
    {
        var centroidToPoint = point - Centroid;
        return Vector3.Dot(transform.right, centroidToPoint) < 0f;
    }

    /// <summary>
    /// Returns true for an empty array, and stops at the first point fn rejects.
    /// </summary>
    bool All(ContactPoint[] points, System.Func<Vector3, bool> fn)
    {
        for (int i = 0; i < points.Length; i++)
        {
            if (!fn(points[i].point))
            {
                return false;
            }
        }
        return true;
    }
}
