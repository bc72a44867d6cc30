/*
 * Interactive whose pointer handlers, Start and Update all do nothing, and which never calls the
 * base handlers.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEBrochure : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }
}
