/*
 * Fades a snapshot of the screen over the camera image once a transition is requested.
 * BeginTransition only sets a flag on the last instance to awaken. On the next OnRenderImage,
 * FadeFunction copies that frame into a texture. Each later frame draws the copy onto the source
 * with falling alpha on a growing quad, then blits the source to the destination. At zero alpha
 * the copy is released and opacity reset to 1.
 */
using UnityEngine;

namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	public class DHCameraEffects : MonoBehaviour
	{
		private static DHCameraEffects instance;

		private Material material;

		private bool transition = false;
		private RenderTexture tempTexture;

		private float opacity = 1.0f;

		private void Awake()
		{
			instance = this;
		}

		private void Start()
		{
			this.material = new Material(Shader.Find("Sprites/Default"));
		}

		private void OnDestroy()
		{
			if (this.tempTexture != null)
			{
				this.tempTexture.Release();
				this.tempTexture = null;
			}
			if (this.material != null)
			{
				Destroy(this.material);
				this.material = null;
			}
		}

		public static void BeginTransition()
		{
			if (instance != null)
			{
				instance.transition = true;
			}
		}

		private void FadeFunction(RenderTexture source)
		{
			if (this.transition)
			{
				if (this.tempTexture != null)
				{
					this.tempTexture.Release();
				}
				this.opacity = 1;

				this.tempTexture = new RenderTexture(Screen.width, Screen.height, 16);
				Graphics.Blit(source, this.tempTexture);

				this.transition = false;
			}
			if (this.tempTexture != null)
			{
				if (this.opacity > 0)
				{
					// Subtracting a fifth of the frame time alone would fade out over five
					// seconds; the division below speeds the fade as opacity drops, e.g. 0.5
					// becomes 0.5 / 1.05, about 0.476.
					this.opacity -= Time.deltaTime / 5.0f;
				}

				if (this.opacity <= 0)
				{
					this.opacity = 0;
				}
				else
				{
					this.opacity /= 1.0f + (1 - this.opacity) / 10.0f;
				}

				this.material.color = new Color(1, 1, 1, this.opacity);

				Graphics.SetRenderTarget(source);
				this.material.mainTexture = this.tempTexture;
				this.material.SetPass(0);

				GL.PushMatrix();
				GL.LoadOrtho();
				GL.Begin(GL.QUADS);


				// The quad reaches past the viewport edges by up to 0.2 as opacity falls, so the
				// snapshot appears to enlarge while it fades.
				float value = (1.0f - this.opacity) / 5.0f;
				GL.TexCoord2(0, 0); GL.Vertex3(0 - value, 0 - value, 0);
				GL.TexCoord2(0, 1); GL.Vertex3(0 - value, 1 + value, 0);
				GL.TexCoord2(1, 1); GL.Vertex3(1 + value, 1 + value, 0);
				GL.TexCoord2(1, 0); GL.Vertex3(1 + value, 0 - value, 0);

				GL.End();
				GL.PopMatrix();

				if (this.opacity == 0)
				{
					this.opacity = 1;
					this.tempTexture.Release();
					this.tempTexture = null;
				}

			}
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			this.FadeFunction(source);
			Graphics.Blit(source, destination);
		}
	}
}
