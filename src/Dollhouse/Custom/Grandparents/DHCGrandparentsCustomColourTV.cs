/*
 * Tints a set of sprites with one random opaque colour.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsCustomColourTV : DHMonoBehaviour
    {
        private void SetColor()
        {
            // Each RGB channel is picked independently from 0 to 1 with alpha fixed at 1, and the
            // same colour goes to every sprite in the array.
            this.customColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
            foreach (SpriteRenderer spriteRenderer in this.sprites)
            {
                spriteRenderer.color = this.customColor;
            }
        }

        public SpriteRenderer[] sprites;

        private Color customColor;
    }
}
