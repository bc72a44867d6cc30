/*
 * Renders a GameObject into a new Texture2D using one hidden orthographic camera shared by all
 * calls. The target is moved in front of the camera in one of two ways: centred on its sprite
 * bounds with the view sized to fit them, or placed by a given offset and size. It is rendered
 * once into a temporary RenderTexture and put back at its old position before the pixels are read
 * out.
 */
using Dollhouse.Core;
using UnityEngine;
namespace Dollhouse.Extensions {
    public class DHEPhotograf {
        /// <summary>
        /// Created on first use and reused. Outside play mode it is destroyed after each photo, so
        /// Unity's null check makes the next call build it again.
        /// </summary>
        static Camera photoCamera;

        /// <summary>
        /// Union of the world bounds of child sprite renderers that have a sprite. With no
        /// renderers, the Rectangle is returned as newly constructed.
        /// </summary>
        static Rectangle CalculateSpritesView(GameObject gameObject) {
            Rectangle output = new Rectangle();
            float minX = Mathf.Infinity;
            float minY = Mathf.Infinity;

            float maxX = Mathf.NegativeInfinity;
            float maxY = Mathf.NegativeInfinity;

            SpriteRenderer[] renderers = gameObject.GetComponentsInChildren<SpriteRenderer>();
            if (renderers.Length == 0) {
                return output;
            }

            foreach (var renderer in renderers) {
                if (renderer.sprite == null) {
                    continue;
                }

                if (renderer.bounds.min.x < minX) {
                    minX = renderer.bounds.min.x;
                }

                if (renderer.bounds.min.y < minY) {
                    minY = renderer.bounds.min.y;
                }

                if (renderer.bounds.max.x > maxX) {
                    maxX = renderer.bounds.max.x;
                }

                if (renderer.bounds.max.y > maxY) {
                    maxY = renderer.bounds.max.y;
                }
            }

            output.width = maxX - minX;
            output.height = maxY - minY;

            output.center = new Vector2(minX + output.width / 2,
                minY + output.height / 2);

            return output;
        }

        /// <summary>
        /// takes a photo of a target object
        /// </summary>
        /// <param name="width">the width to make the image</param>
        /// <param name="height">the height to make the image</param>
        /// <param name="gameObject">the gameobject</param>
        /// <param name="autoResize">if true the camera size is calculated automaticly</param>
        /// <param name="size">if autoResize is false you can define the size here</param>
        /// <returns>returns a texture of the photograph</returns>
        public static Texture2D TakePhotograf(int width, int height, GameObject gameObject, bool autoResize = true,
            float size = 4, float offsetX = 0, float offsetY = 0) {
            // Defaults to a fully transparent background.
            return TakePhotograf(width, height, gameObject, new Color(0, 0, 0, 0), autoResize, size, offsetX, offsetY);
        }

        public static Texture2D TakePhotograf(int width, int height, GameObject gameObject, Color bgColor,
            bool autoResize = true, float size = 4, float offsetX = 0, float offsetY = 0) {
            RenderTexture renderTexture = new RenderTexture(width, height, 0);
            if (photoCamera == null) {
                GameObject gameObj = new GameObject("PhotoCamera");
                photoCamera = gameObj.AddComponent<Camera>();
                photoCamera.orthographic = true;
                photoCamera.depth = -999;
                photoCamera.transform.position = new Vector3(-999, -999);
            }

            photoCamera.backgroundColor = bgColor;
            photoCamera.targetTexture = renderTexture;

            Vector3 oldPos = gameObject.transform.position;

            Vector3 offset = new Vector3(offsetX, offsetY);

            if (autoResize) {
                Rectangle view = CalculateSpritesView(gameObject);

                // Moving the object by its offset from the bounds centre puts that centre on the
                // camera's x and y, one unit in front along z.
                offset = gameObject.transform.position - (Vector3) view.center;
                gameObject.transform.position = photoCamera.transform.position
                                                + offset
                                                + Vector3.forward;

                // The view height sets the size first, and if the resulting view width is too
                // narrow it is widened. Example: bounds of 4 by 2 with aspect 1 give size 1; width
                // 2 is below 4, so the size becomes 2. With zero-size bounds, the size from the
                // previous photo is kept.
                if (view.width != 0 && view.height != 0) {
                    photoCamera.orthographicSize = view.height / 2f;
                    float orthSize = 2f * photoCamera.orthographicSize * photoCamera.aspect;
                    if (orthSize < view.width) {
                        photoCamera.orthographicSize = view.width / photoCamera.aspect / 2f;
                    }
                }
            } else {
                // Without auto sizing, the object's origin sits at the camera position plus the
                // given offset.
                gameObject.transform.position = photoCamera.transform.position + offset + Vector3.forward;
                photoCamera.orthographicSize = size;
            }

            photoCamera.enabled = true;
            photoCamera.Render();
            photoCamera.targetTexture = null;
            photoCamera.enabled = false;
            gameObject.transform.position = oldPos;
            // ReadPixels reads from the active RenderTexture, so it is set before reading and
            // cleared afterwards; Apply uploads the copied pixels.
            RenderTexture.active = renderTexture;
            Texture2D output = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
            output.name = "photograph of" + gameObject.name;
            output.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);

            output.Apply();
            RenderTexture.active = null;
            renderTexture.Release();
            // Destroy is not allowed outside play mode, so DestroyImmediate is used there.
            if (Application.isPlaying) {
                GameObject.Destroy(renderTexture);
            } else {
                GameObject.DestroyImmediate(renderTexture);
            }
            renderTexture = null;

            if (!Application.isPlaying) {
                GameObject.DestroyImmediate(photoCamera.gameObject);
            }

            return output;
        }
    }
}
