/*
 * Secondary weapon view that draws a bouncing aim line while the weapon charges. Activation clones
 * the line prefab under each mesh and hides the clones, and charge start turns drawing on. Update
 * then redraws every frame, for all meshes in linked mode or for the current mesh otherwise.
 * Charge end, deactivation and destruction hide the lines.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.injector.api;

public class WeaponTrajectory_View : WeaponSecondary_View {
    //
    [Header("Trajectory")]
    [SerializeField] private LineRenderer _trajRenderer;
    private bool _showTraj = false;
    private Dictionary<GameObject, LineRenderer> _trajRenderers = new Dictionary<GameObject, LineRenderer>();

    [Inject(SWorld.PROJECTILE_LAYERS)]
    public ISetting<ProjectileLayers> _prjLayers { get; set; }

    //
    public void StartTrajVis() {
        _showTraj = true;
    }
    //
    public void EndTrajVis() {
        _showTraj = false;
        foreach (var kvp in _trajRenderers) {
            if (kvp.Value != null) {
                kvp.Value.enabled = false;
            }
        }
    }
    //
    public override void OnStartCharge() {
        base.OnStartCharge();
        StartTrajVis();
    }
    //
    public override void OnEndCharge(float chargeFactor) {
        base.OnEndCharge(chargeFactor);
        EndTrajVis();
    }

    protected override void PostMakeActive() {
        base.PostMakeActive();
        // Cleared first because Dictionary.Add throws on a mesh that is already a key.
        _trajRenderers.Clear();
        foreach (var mesh in meshes) {
            var traj = Instantiate(_trajRenderer);
            traj.transform.SetParent(mesh.transform, false);
            _trajRenderers.Add(mesh, traj);
        }
        EndTrajVis();
    }

    protected override void PostMakeInactive() {
        base.PostMakeInactive();
        EndTrajVis();
        foreach (var kvp in _trajRenderers) {
            if (kvp.Value != null) {
                Destroy(kvp.Value);
            }
        }
        _trajRenderers.Clear();
    }

    protected override void PreDestroy() {
        base.PreDestroy();
        EndTrajVis();
    }

    protected override void Update() {
        base.Update();

        if (_showTraj == true) {
            if (fireMode == FireMode.LINKED) {
                foreach (var mesh in meshes) {
                    DrawTraj(mesh, _trajRenderers[mesh]);
                }
            }
            else {
                // Outside linked mode the line renderer comes from a search of the current mesh's
                // children, not from the dictionary.
                DrawTraj(meshes[_currentMesh], meshes[_currentMesh].GetComponentInChildren<LineRenderer>());
            }
        }
    }

    //
    private void DrawTraj(GameObject g, LineRenderer lr) {
        if (lr.enabled == false) {
            lr.enabled = true;
        }
        Vector3 pos = g.transform.position;
        Vector3 dir = g.transform.forward;
        // Three points: the muzzle and up to two bounce hits, each found by a raycast on the
        // player projectile solid layers out to 100000 units.
        lr.SetVertexCount(0);
        lr.SetVertexCount(3);
        lr.SetPosition(0, pos);
        for (int i = 0; i < 2; i++) {
            Vector3 p1 = pos;
            Vector3 d1 = dir;
            RaycastHit hit;
            float maxRange = 100000f;
            var layers = _prjLayers.val;
            if (Physics.Raycast(p1, d1, out hit, maxRange, layers.playerPrjSolidCol.value)) {
                lr.SetPosition(i + 1, hit.point);
                pos = hit.point;
                // Reflects the direction about the hit normal, r = d - 2(d·n)n; e.g. d=(0,0,1)
                // against n=(0,0,-1) gives (0,0,-1).
                dir = dir - (2 * hit.normal * Vector3.Dot(dir, hit.normal));
            }
            else {
                // A miss repeats the last point, so the rest of the line collapses there, and the
                // next cast starts from the same place.
                lr.SetPosition(i + 1, pos);
            }
        }
    }
}
