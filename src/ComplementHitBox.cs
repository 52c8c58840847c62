/*
 * Rebuilds a trigger mesh on each physics step so that it covers the space a blade swept since the
 * previous step, which lets fast swings still register hits. Six points are joined into a strip of
 * four triangles: the previous root and tip, a middle pair, and the current root and tip.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshCollider))]
public class ComplementHitBox : MonoBehaviour
{
    private MeshCollider _meshCollider;
    private Mesh _mesh;

    [SerializeField] private Transform tipPosition;
    private Vector3 prevTipPosition;

    [SerializeField] private Transform rootPosition;
    private Vector3 prevRootPosition;

    private float colliderLength;

    private void Awake()
    {
        _meshCollider = GetComponent<MeshCollider>();
        _mesh = GetComponent<MeshFilter>().mesh;

        // A mesh collider must be convex to act as a trigger.
        _meshCollider.convex = true;
        _meshCollider.isTrigger = true;
        _meshCollider.sharedMesh = _mesh;

        prevTipPosition = tipPosition.position;
        prevRootPosition = rootPosition.position;

        // The blade length is measured once, so the middle point always sits one blade length from
        // the middle root.
        colliderLength = (prevTipPosition - prevRootPosition).magnitude;
    }

    private void GenerateHitBox()
    {
        _mesh.Clear();

        // The middle edge runs from halfway between the two roots, one blade length toward the
        // point halfway between the two tips.
        var baseCenter = Vector3.Lerp(prevRootPosition, rootPosition.position, 0.5f);
        var basePoint = Vector3.Lerp(prevTipPosition, tipPosition.position, 0.5f);
        var dir = (basePoint - baseCenter).normalized;
        var dirPoint = baseCenter + dir * colliderLength;

        // Mesh vertices are in local space, so each world point is converted.
        _mesh.vertices = new Vector3[]
        {
            transform.InverseTransformPoint(prevRootPosition),
            transform.InverseTransformPoint(prevTipPosition),
            transform.InverseTransformPoint(baseCenter),
            transform.InverseTransformPoint(dirPoint),
            transform.InverseTransformPoint(rootPosition.position),
            transform.InverseTransformPoint(tipPosition.position)
        };

        _mesh.triangles = new int[]
        {
            0,1,2,
            1,2,3,
            2,3,4,
            3,4,5
        };

        // Toggling the collider makes physics pick up the rewritten mesh.
        _meshCollider.enabled = false;
        _meshCollider.enabled = true;
    }

    private void FixedUpdate()
    {
        // If either end has not moved, the rebuild is skipped and the old mesh and stored
        // positions stay.
        if (prevTipPosition == tipPosition.position || prevRootPosition == rootPosition.position)
        {
            return;
        }

        GenerateHitBox();
        prevRootPosition = rootPosition.position;
        prevTipPosition = tipPosition.position;
    }
}
