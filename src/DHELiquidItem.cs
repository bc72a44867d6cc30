/*
 * Abstract base for draggable liquid containers. It stores how full the container is in `scale`,
 * derives `Level` from it, and drives a per-instance water shader and an optional edge collider
 * from that value. Subclasses must call `LiquidSetup` before anything reads `mat` or `dho`, and
 * they implement the pouring and filling. When the draggable's destroy event fires,
 * `HandleDestroy` resets the fill and pushes it back to the shader.
 */
using System;
using UnityEngine;
using Dollhouse.Core;
public abstract class DHELiquidItem : DHInteractive
{
    #region Public Inspector Fields
    public Color color;
    public bool canPour;

    [Range(0, 1)]
    // How full it is: value between 0 (empty) .. 1 (full)
    public float scale = 0.3f;

    [Range(0.2f, 1)]
    public float maxScale = 1f;

    public SpriteRenderer waterSprite;
    public DHSocket waterSocket;

    [Range(0, 360)]
    public float startTilt = 30f;

    [Range(0, 360)]
    public float endTilt = 110f;

    public bool fillOnSpawn;

    public float pourSpeed = 0.02f;
    public AudioClip drinkSound;
    public bool canDrink = true;
    public bool hasWaterTop = true;

    // Between 1 and 20 degrees
    [Range(1, 20)]
    public float waterAngle = 15f;
    public EdgeCollider2D waterCollider;

    #endregion

    #region Hidden Inspector Fields

    protected DHDraggableObject dho;
    protected float curTime;

    // current color
    protected Color lastColor = Color.clear;
    protected Material mat;

    #endregion

    #region Properties

    public bool IsFilled
    {
        get
        {
            // Compares `scale` rather than `Level`, so a container with `maxScale` below 1 still
            // reports full at scale 1.
            return scale >= 1;
        }
    }

    public bool IsEmpty
    {
        get
        {
            return scale <= 0;
        }
    }

    public float Level
    {
        get
        {
            // Level feeds the shader cutoff and the collider height. For example, scale 0.5 with
            // maxScale 0.8 gives 0.4.
            return scale * maxScale;
        }
    }
    #endregion

    #region Private Fields
    private float _waterStart;
    private float _waterHeight;
    #endregion

    #region EventHandlers

    /// <summary>
    /// Resets the fill to full or empty depending on `fillOnSpawn`. It updates the shader only if
    /// `LiquidSetup` created a material, and re-enables the socket collider if one is assigned.
    /// </summary>
    private void HandleDestroy(object sender)
    {
        if (fillOnSpawn == true)
        {
            scale = 1;
        }
        else
        {
            scale = 0;
        }

        if (mat != null)
        {
            mat.SetFloat("_Cutoff", Level);
        }

        if (waterSocket)
        {
            waterSocket.SetCollider(true);
        }
    }

    #endregion

    #region Abstract

    protected abstract bool Pour(float speed);

    public abstract bool Fill(float speed);

    public abstract bool Fill(float speed, Color color);

    #endregion


    #region Implementation

    /// <summary>
    /// Requires a `DHDraggableObject` on the same object, because `dho` is dereferenced without a
    /// check. The sprite gets a new material built from the "Custom/Bottle water" shader, so each
    /// instance has its own water settings.
    /// </summary>
    protected void LiquidSetup()
    {
        lastColor = color;
        mat = null;
        dho = GetComponent<DHDraggableObject>();

        if (waterCollider != null)
        {
            // The water collider starts disabled here; this method does not re-enable it.
            waterCollider.enabled = false;
        }

        dho.OnDestroyEvent += HandleDestroy;

        if (waterSprite != null)
        {
            waterSprite.material = new Material(Shader.Find("Custom/Bottle water"));
            mat = waterSprite.material;

            if (waterCollider != null)
            {
                // The bounds are read once, at setup, so later moves of the sprite are not
                // reflected. Without both a sprite and a collider, `_waterStart` and
                // `_waterHeight` stay 0.
                _waterStart = waterSprite.bounds.min.y;
                _waterHeight = waterSprite.bounds.max.y - _waterStart;
            }

            mat.SetFloat("_Angle", LocalRotation);
            mat.SetFloat("_Cutoff", Level);
            mat.SetColor("_Watercolor", color);
            if (hasWaterTop)
            {
                mat.SetInt("_WaterTop", 1);
            }
            else
            {
                mat.SetInt("_WaterTop", 0);
            }
            mat.SetFloat("_Radian", waterAngle);

        }
    }

    protected void SetWaterCollider()
    {
        if (waterCollider != null)
        {
            // Only Y changes. For example, sprite bottom 1, height 2 and Level 0.5 put the
            // collider at y = 2.
            waterCollider.transform.position = new Vector3(waterCollider.transform.position.x, _waterStart + (_waterHeight * Level), waterCollider.transform.position.z);
        }
    }

    /// <summary>
    /// Averages each channel, including alpha. For example, red (1,0,0,1) and blue (0,0,1,1) give
    /// (0.5,0,0.5,1).
    /// </summary>
    protected Color CombineColors(Color color1, Color color2)
    {
        float r = (color1.r + color2.r) / 2;
        float g = (color1.g + color2.g) / 2;
        float b = (color1.b + color2.b) / 2;
        float a = (color1.a + color2.a) / 2;
        return new Color(r, g, b, a);
    }

    protected override void OnPointerUp(object sender, Vector2 position)
    {
    }

    protected override void OnPointerDown(object sender, Vector2 postition)
    {
    }

    /// <summary>
    /// The base version only plays the drink sound, and only when the container is not empty and a
    /// clip is set.
    /// </summary>
    protected virtual void Drink(float speed = 0.05f)
    {
        if (!IsEmpty && drinkSound != null)
            ManagerSingleton<DHSoundManager>.Instance.Play(drinkSound, 1f, 0f, false, false, null, false, false, 1f);
    }

    #endregion
}
