/*
 * Keeps fish sprites swimming back and forth inside an aquarium sprite's bounds. Start drops each
 * fish at a random spot in the tank, inset by the fish's half size plus a 0.1 margin, and starts
 * one Launch coroutine per fish, one fish per frame. Each Launch glides its fish to a wall, flips
 * the sprite and starts the next Launch the other way, so the loop does not end by itself.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeAquarium : DHMonoBehaviour {
        public SpriteRenderer aquarium;
        public SpriteRenderer[] fishes;
        public Vector2 durationInterval;


        IEnumerator Start() {
            float limitLeft = aquarium.transform.position.x - aquarium.bounds.extents.x;
            float limitRight = aquarium.transform.position.x + aquarium.bounds.extents.x;
            float limitTop = aquarium.transform.position.y + aquarium.bounds.extents.y;
            float limitBot = aquarium.transform.position.y - aquarium.bounds.extents.y;

            for (int i = 0; i < fishes.Length; i++) {
                Vector2 fishHalfSize = new Vector2(fishes[i].bounds.extents.x + .1f, fishes[i].bounds.extents.y + .1f);
                // Later fish in the array draw above earlier ones.
                fishes[i].sortingOrder = 11 + i;

                fishes[i].transform.position = new Vector3(Random.Range(limitLeft + fishHalfSize.x, limitRight - fishHalfSize.x),
                                                           Random.Range(limitTop - fishHalfSize.y, limitBot + fishHalfSize.y));
                // An unflipped sprite swims left (-1) and a flipped one right (+1); each fish
                // keeps its random leg duration for every later leg.
                StartCoroutine(Launch(fishes[i], !fishes[i].flipX ? -1 : 1, Random.Range(durationInterval.x, durationInterval.y)));
                yield return null;
            }
            yield return null;
        }

        IEnumerator Launch(SpriteRenderer fish, int direction, float duration) {
            float endTime = Time.time + duration;
            Vector3 startPosition = fish.transform.position;
            Vector3 endPosition = new Vector3(aquarium.transform.position.x + direction * aquarium.bounds.extents.x - direction * (fish.bounds.extents.x + .1f), startPosition.y, startPosition.z);
            while(Time.time < endTime) {
                // The lerp factor runs from 1 down to 0, so the fish moves from start to end; with
                // duration 4, one second in it is 25% of the way.
                fish.transform.position = Vector3.Lerp(endPosition,startPosition, (endTime-Time.time)/ (duration));
                yield return null;
            }
            fish.flipX = !fish.flipX;
            StartCoroutine(Launch(fish, -direction, duration));
        }
    }
}
