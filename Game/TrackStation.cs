/*
 * A track node that marks a stopping point along its local Z axis, places a robot beside the track
 * there ready to enter, and draws the point as a gizmo in the editor.
 */
using UnityEngine;

public class TrackStation : TrackNode {
    [SerializeField] float m_StoppingPoint = 50f;

    public float GetStoppingPoint() {
        return m_StoppingPoint;
    }

    public void SetupRobotReadyToEnter(Robot _robot) {
        _robot.transform.parent = transform;
        // The robot is parented to the station and placed at the stopping point, on the negative X
        // side when it enters from the right; with an enter position of 2 the offset is 2.5 + 1 =
        // 3.5.
        Vector3 end_pos = new Vector3(0f, 0f, m_StoppingPoint);
        RobotSpawn spawn = _robot.GetRobotSpawn();
        float dir = (spawn.GetEnterSide() == TrainManager.Side.Right) ? -1f : 1f;
        float x_offset = 2.5f + 0.5f * _robot.GetEnterPosition();
        Vector3 p = end_pos;
        p.x = dir * x_offset;
        _robot.transform.localPosition = p;
        // A yaw of 90 or -90 in the station's space turns the robot toward the track centre line
        // from either side.
        _robot.transform.localEulerAngles = new Vector3(0, -90f * dir, 0);
    }

    protected void OnDrawGizmosSelected() {
        base.OnDrawGizmosSelected();

        Color old_gizmos_color = Gizmos.color;
        Gizmos.color = Color.green;

        Vector3 end_pos = new Vector3(0f, 0f, m_StoppingPoint);
        // Draws a green 20 by 20 square at the stopping distance along world Z from the station,
        // then restores the previous gizmo colour.
        Gizmos.DrawWireCube(transform.position + end_pos, new Vector3(20, 20, 0));

        Gizmos.color = old_gizmos_color;
    }
}
