/*
 * Stores a player's color and writes it into chosen material slots on two groups of meshes,
 * skipping null entries. The component disables itself in Awake, so it runs no per-frame updates,
 * but SetPlayerColor can still be called.
 */
using UnityEngine;


public class PlayerMaterialColor : MonoBehaviour
{
    
    public GameObject[] cycleMeshesColorHi;
    public GameObject[] cycleMeshesColorLo;
    public int[] cycleColorIndexes;
    public int[] cycleSaviorColorIndexes;
    
    public float colorToBlackFade = 0.6f;
    
    Color playerColor = new Color(1,1,1,1);

    void Awake()
    {
        enabled = false;
    }

    public void SetPlayerColor(Color color)
    {
        playerColor = color;

        if ( cycleMeshesColorHi!= null && cycleMeshesColorHi.Length > 0 )
        {
            for ( int i = 0; i < cycleMeshesColorHi.Length; i++ )
            {
                if ( cycleMeshesColorHi[i] != null )
                {
                    // The mesh at position i is painted in material slot cycleColorIndexes[i], so
                    // that array needs at least as many entries as this mesh array.
                    cycleMeshesColorHi[i].renderer.materials[cycleColorIndexes[i]].color = color;
                }
            }
        }

        if (cycleMeshesColorLo != null && cycleMeshesColorLo.Length > 0)
        {
            for (int i = 0; i < cycleMeshesColorLo.Length; i++)
            {
                if (cycleMeshesColorLo[i] != null)
                {
                    // The Lo meshes reuse cycleColorIndexes rather than an array of their own.
                    cycleMeshesColorLo[i].renderer.materials[cycleColorIndexes[i]].color = color;
                }
            }
        }
    }

    public Color PlayerColor
    {
        get { return playerColor; }
    }


}
