/*
 * Adds a slow noise-driven wobble to the object's rotation, scaled by the train's speed parameter,
 * and, when camera pan is on in the save data, shifts its local position toward the mouse. Both
 * are applied relative to the rotation and position captured in Start, so offsets never build up
 * from frame to frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{

    private Vector3 startPosition;
    private Quaternion startRotation;
    private float m_AccelOffset;

    public Vector3 MoveHorizontal;
    public Vector3 MoveVertical;

    // Use this for initialization
    void Start()
    {
        startRotation = transform.rotation;

        startPosition = transform.localPosition;
    }

    void LateUpdate()
    {
        // Each noise sample is roughly 0 to 1, so 0.5n - 0.25 gives about ±0.25 per axis; the
        // offsets 0, 150 and 300 read separate noise rows, so the axes move independently.
        Vector3 scale = new Vector3(-0.25f,-0.25f,-0.25f) + new Vector3(0.5f*Mathf.PerlinNoise(0,Time.time*0.3f),0.5f*Mathf.PerlinNoise(150,Time.time*0.3f),0.5f*Mathf.PerlinNoise(300,Time.time*0.3f));
        scale *= 0.1f;

        // Resetting first keeps the rotation from adding up over frames.
        transform.rotation = startRotation;

        TrainManager trainManager = LevelUtil.GetTrainManager();
        TrainMovement trainMovement = trainManager.GetTrainMovement();

        float speedParam = trainMovement.GetSpeedParam();

        // 0.25 × 0.1 × 30 gives at most about ±0.75 degrees per axis at speed parameter 1.
        Vector3 rot = scale*30f*speedParam;
        transform.Rotate(rot);


        Vector3 dest = startPosition;

        SaveGameManager save_game_manager = Singleton<SaveGameManager>.GetInstance();
        MacroSave macroSave = save_game_manager.GetMacroSave();

        // With time scale 0.1 or less the pan is skipped and the position stays where it last was.
        if( macroSave.m_CameraPan && Time.timeScale > 0.1 )
        {
            // The mouse is mapped to -0.5..0.5 around the screen centre and clamped for a pointer
            // outside the window; at three quarters of the width x is 0.25, moving a quarter of
            // MoveHorizontal.
            Vector2 posRatio = new Vector2(Input.mousePosition.x/Screen.width-0.5f,Input.mousePosition.y/Screen.height-0.5f);

            if(posRatio.x > 0.5f)
                posRatio.x = 0.5f;
            else if(posRatio.x < -0.5f)
                posRatio.x = -0.5f;

            if(posRatio.y > 0.5f)
                posRatio.y = 0.5f;
            else if(posRatio.y < -0.5f)
                posRatio.y = -0.5f;

            dest += MoveHorizontal*posRatio.x + MoveVertical*posRatio.y;

            transform.localPosition = dest;
        }
    }
}
