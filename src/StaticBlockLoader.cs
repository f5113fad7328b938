/*
 * Decorates bottom-half static blocks with a per-chapter decal through a MaterialPropertyBlock.
 * Each block gets a random decal scale, offset and rotation without creating new materials.
 */
using UnityEngine;
using Zenrovan.SceneUtility;

public class StaticBlockLoader : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public SceneControls sceneControls;

    public Texture[] bottomDecalTextures;
    public Color[] bottomDecalTint;

    void Awake()
    {
        if(transform.localPosition.y > 0)
        {
            return;
        }

        // The scene's Chapter property indexes both arrays, so bottomDecalTint needs an entry for
        // every chapter that has a texture.
        int chapter = sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "Chapter");
        Texture decalTexture = null;

        if (bottomDecalTextures.Length > chapter)
        {
            // A block at exactly y 0 also gets no decal.
            if (transform.localPosition.y < 0)
            {
                decalTexture = bottomDecalTextures[chapter];
            }
        }

        if (decalTexture != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();

            // Add decal texture.
            float decalScale = Random.Range(0.5f, 1f);
            float decalRotation = Random.Range(0f, Mathf.PI);
            block.SetTexture("_DecalTex", decalTexture);
            block.SetVector("_DecalOffset", new Vector4(decalScale, decalScale, Random.Range(0f, 1f), Random.Range(0f, 1f)));
            // The sine and cosine of an angle between 0 and pi are passed precomputed for the
            // shader's decal rotation.
            block.SetFloat("_DecalRotationSin", Mathf.Sin(decalRotation));
            block.SetFloat("_DecalRotationCos", Mathf.Cos(decalRotation));

            // Update sprite sheet texture.
            block.SetTexture("_MainTex", spriteRenderer.sprite.texture);

            // Set color.
            block.SetColor("_DecalColor", bottomDecalTint[chapter]);

            // Apply block.
            spriteRenderer.SetPropertyBlock(block);
        }
    }
}
