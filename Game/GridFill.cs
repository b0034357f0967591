/*
 * Writes GridFillAmount into the Image material's "_Fade" float whenever the value changes, in
 * edit mode as well as play mode. By default it also resets the float to zero when the component
 * is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Image))]
[ExecuteInEditMode]
public class GridFill : MonoBehaviour
{
    Material gridMat ;
    [Range(0,1)] public float GridFillAmount;
    float prevFill;
    public bool ZeroOnDisable = true;
	void Start () {gridMat = GetComponent<UnityEngine.UI.Image>().material;
        }

    void Update()
    {
        if(prevFill != GridFillAmount)
        gridMat.SetFloat("_Fade",GridFillAmount);
        prevFill = GridFillAmount;
    }

    void OnDisable()
    {
      if(ZeroOnDisable && gridMat) { gridMat.SetFloat("_Fade",0); prevFill = 0; }
    }
}
