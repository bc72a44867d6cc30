/*
 * Starts the assigned DHEVideoPlayer on each press; videoPlayer is only ever set from outside this
 * class, such as the inspector.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaPlayVideo : DHInteractive
    {
        public DHEVideoPlayer videoPlayer;


        protected override void OnPointerDown(object sender, Vector2 position)
        {

            videoPlayer.Play();

        }

        void Start()
        {

        }
    }

}
