/*
 * Holds a singleton weather and day/night state and drives the rain particles from it. SetWeather,
 * reached through Rain and Sunny, stores the weather and turns emission on every particle system
 * under rainParticles on only for rain. While it rains, entering a room listed in rainRoom rolls a
 * random number when autoChange is set: the rain stays on below chance and goes off otherwise. The
 * weather field itself stays Rain after that roll.
 */
using Dollhouse.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWeather : MonoSingleton<DHEWeather>
    {
        private static DHEWeather instance;

        public enum Weather { Sunny,Rain,Snow };
        public enum DayTime { Day = 32, Night = 12 };

        public Weather weather;
        public DayTime daytime = DayTime.Day;
        public bool isDay
        {
            get { return daytime == DayTime.Day; }
        }
        public List<DHGeneralGameManager.RoomInformations> rainRoom;
        public Transform rainParticles;

        public bool autoChange;
        /// <summary>
        /// Because this is capped at 0.9, a roll of 0.9 or more always turns rain emission off.
        /// </summary>
        [Range(0, 0.9f)]
        public float chance;

        void Start()
        {
            // Subscribed here and removed in OnDestroy, but only if the camera manager still
            // exists at that point.
            DHCameraManager.Instance.onRoomChanged += HandleRoomChange;
        }
        void HandleRoomChange(DHGeneralGameManager.RoomInformations info)
        {
            if (weather == Weather.Rain || weather == Weather.Snow)
            {
                if (rainRoom != null && rainRoom.Count > 0 && rainRoom.FindIndex(s => s.RoomName == info.RoomName) > -1 && (weather == Weather.Rain)) {
                    ChangeWeather();
                }
            }
        }

        void ChangeWeather()
        {
            if (!autoChange)
                return;

            // Example: with chance 0.3, a roll of 0.25 keeps rain on and a roll of 0.6 turns it
            // off.
            float num = UnityEngine.Random.Range(0f, 1f);
            if (weather == Weather.Rain) {
                if(num < chance)
                    SetRain(true);
                else
                    SetRain(false);
            }
        }

        void OnDestroy()
        {
            if (DHCameraManager.Instance != null)
            {
                DHCameraManager.Instance.onRoomChanged -= HandleRoomChange;
            }
        }

        void SetRain(bool rain)
        {
            // The true argument includes inactive children, so disabled systems are switched as
            // well.
            var particles = rainParticles.GetComponentsInChildren<ParticleSystem>(true);
            foreach (var p in particles)
            {
                var em = p.emission;
                em.enabled = rain;
            }
        }

        #region Setters
        public void Rain()
        {
            SetWeather(Weather.Rain);
        }
        public void Sunny()
        {
            SetWeather(Weather.Sunny);
        }

        public void SetWeather(Weather w)
        {
            this.weather = w;

            if (w != Weather.Rain)
            {
                SetRain(false);
            }
            else
            {
                SetRain(true);
            }
        }
        #endregion
    }
}
