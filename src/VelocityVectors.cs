/*
 * Holds four sprite renderers assigned in the inspector, one per direction; Start does nothing.
 */
using UnityEngine;

public class VelocityVectors : MonoBehaviour
{
    public SpriteRenderer up;
    public SpriteRenderer down;
    public SpriteRenderer left;
    public SpriteRenderer right;
    private void Start()
    {

    }
}
