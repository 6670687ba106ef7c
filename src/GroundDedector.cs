/*
 * Works out whether a jointed body is grounded. Each part records whether it touches a Ground and
 * which other detector it last touched, and parts joined by a Joint are linked both ways.
 * CheckForGrounded walks outward from one part through touched detectors and unbroken links, and
 * returns true once any reached part touches ground.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (Rigidbody))]
public class GroundDedector : MonoBehaviour 
{
    private bool _touchGround;
    private GroundDedector _collided;

    private readonly List<GdLink> _links = new List<GdLink>();
    private readonly List<int> _checkedIds = new List<int>();

    private class GdLink
    {
        /// <summary>
        /// Ids count down from -1, giving each link its own entry in the visited list that also
        /// holds the detectors' instance ids.
        /// </summary>
        private static int _lastId;

        public GdLink(Joint joint, GroundDedector parent, GroundDedector child)
        {
            _lastId--;
            Id = _lastId;
            Joint = joint;
            Parent = parent;
            Child = child;
        }

        public int Id { get; private set; }
        public Joint Joint { get; private set; }
        public GroundDedector Parent { get; private set; }
        public GroundDedector Child { get; private set; }
        /// <summary>
        /// A destroyed joint compares equal to null, so a broken joint cuts the link.
        /// </summary>
        public bool IsBroken { get { return Joint == null; } }
    }

    public Rigidbody Rigidbody { get; private set; }

    protected virtual void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();

        var joint = GetComponent<Joint>();
        // Only a joint whose connected body also has a detector makes a link.
        if (joint == null || joint.connectedBody == null)
            return;

        var parent = joint.connectedBody.GetComponent<GroundDedector>();
        if (parent == null)
            return;

        var link = new GdLink(joint, parent, this);
        parent._links.Add(link);
        _links.Add(link);
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Once grounded, further contacts are ignored, including updates to the touched detector.
        if (_touchGround)
            return;

        _touchGround = collision.gameObject.GetComponent<Ground>() != null;
        // A contact without a detector keeps the touched detector.
        var collided = collision.gameObject.GetComponent<GroundDedector>();
        if (collided != null)
            _collided = collided;
    }

    protected virtual void OnCollisionExit(Collision collision)
    {
        // Only the touched detector's own exit clears it.
        if (collision.gameObject.GetComponent<GroundDedector>() == _collided)
            _collided = null;
        if (!_touchGround)
            return;

        if (collision.gameObject.GetComponent<Ground>() != null)
            _touchGround = false;
    }

    public bool CheckForGrounded()
    {
        // The visited list is shared across the recursion and reset for each query, so cycles of
        // links end.
        _checkedIds.Clear();
        return Check(this, _checkedIds);
    }

    private static bool Check(GroundDedector detector, List<int> checkedIds)
    {
        if (checkedIds.Contains(detector.GetInstanceID()))
            return false;

        checkedIds.Add(detector.GetInstanceID());

        if (detector._touchGround)
            return true;

        if (detector._collided != null)
        {
            if (detector._collided._touchGround)
                return true;

            if (Check(detector._collided, checkedIds))
                return true;
        }

        foreach (var gdLink in detector._links)
        {
            if (checkedIds.Contains(gdLink.Id))
                continue;

            checkedIds.Add(gdLink.Id);

            if (gdLink.IsBroken)
                continue;

            // A jointed to B with B on the ground: checking A reaches B through the link and
            // returns true.
            if (gdLink.Parent != detector && Check(gdLink.Parent, checkedIds)) return true;
            if (gdLink.Child != detector && Check(gdLink.Child, checkedIds)) return true;
        }

        return false;
    }
}
