using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LineDrawer : MonoBehaviour
{
    public List<Vector3> path = new List<Vector3>();
    public Texture pathTexture;
    public Texture2D[] endCapTextures;
    private Vectrosity.VectorLine vectorLine;

    private IEnumerator Start()
    {
        //this has to be done on start as we changed the initialization
        Vectrosity.VectorLine.SetEndCap("endcap", Vectrosity.EndCap.Both, 0, 0, 2, 2, endCapTextures);

        yield return null;

        // Built one frame after the end cap is registered; the line refers to it by the name
        // "endcap".
        vectorLine = new Vectrosity.VectorLine("orderLine", path, 7);
        vectorLine.texture = pathTexture;
        vectorLine.textureScale = 1;
        vectorLine.endCap = "endcap";

        vectorLine.Draw();
    }
}
