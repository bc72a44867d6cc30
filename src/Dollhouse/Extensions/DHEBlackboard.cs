/*
 * Lets a chalk or sponge be dragged over a UI board and paints strokes into a 300 by 200 render
 * texture shown by a RawImage. Awake creates and clears the texture and caches the board's bounds.
 * Each drag clamps the pointer to those bounds, moves the chalk, converts the point to the
 * collider's local space and draws a quad from the previous point. Pointer up tweens the chalk
 * back to its rest position and resets the previous point to a sentinel, so the next stroke does
 * not join the last one.
 */
namespace Dollhouse.Extensions
{
	using Core;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections;
	using System.Collections.Generic;
	
	public class DHEBlackboard : DHInteractive
	{
		public RawImage board;
		public int chalkOrder = 31;
		public Chalk mainChalk;
		public Material drawMaterial;

		private Chalk oldChalk;
		private DHClickableObject click;
		private BoxCollider2D box;
		private RenderTexture texture;
		private float width;
		private float height;
		private float minbordx;
		private float minbordy;
		private float maxbordx;
		private float maxbordy;
		private Vector2 size;
		private int texwidth = 300;
		private int texheight = 200;
		/// <summary>
		/// A value of (-1,-1) means there is no previous point. compVect holds the same value so
		/// the two can be compared.
		/// </summary>
		private Vector2 oldPos = new Vector2(-1, -1);
		private Vector2 compVect = new Vector2(-1, -1);
		private Color[][] color;

		[System.Serializable]
		public class Chalk
		{
			public DHEChalk obj;
			public bool isSponge;
			public Color color = Color.white;
			public float scale = 0.002f;
			public Vector3 ogPos = Vector3.zero;
		}
		
		protected override void Awake ()
		{
			base.Awake ();
			
			this.texture = new RenderTexture (texwidth, texheight, 16, RenderTextureFormat.ARGB32);
			this.texture.name = "blackboard";
			this.width = this.board.rectTransform.rect.width;
			this.height = this.board.rectTransform.rect.height;
			// Bounds are position plus or minus half of sizeDelta. For example, a board at x=0
			// with sizeDelta.x=4 gives minbordx=-2 and maxbordx=2.
			this.maxbordx = this.board.rectTransform.position.x + this.board.rectTransform.sizeDelta.x / 2;
			this.minbordx = this.board.rectTransform.position.x - this.board.rectTransform.sizeDelta.x / 2;
			this.maxbordy = this.board.rectTransform.position.y + this.board.rectTransform.sizeDelta.y / 2;
			this.minbordy = this.board.rectTransform.position.y - this.board.rectTransform.sizeDelta.y / 2;
			this.size = this.board.rectTransform.sizeDelta;
			this.board.texture = this.texture;
			// Clears to black through a temporary render target. The target is then reset to null
			// so later rendering is not redirected into the board.
			Graphics.SetRenderTarget (texture);
			GL.Clear (true, true,  Color.black);
			Graphics.SetRenderTarget ((RenderTexture) null);
			color = new Color[texwidth][];
			for (int i = 0; i < color.Length; i++) {
				color[i] = new Color[texheight];
				for (int j = 0; j < color[0].Length; j++)
					color[i][j] = Color.black;
			}

			click = GetComponentInChildren<DHClickableObject>();
			box = click.GetComponent<BoxCollider2D>();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Releasing and destroying the texture frees it together with the component. Nulling
			// the field stops a second pass from touching it.
			if (this.texture != null) {
				this.texture.Release ();
				Destroy (this.texture);
				this.texture = null;
			}
		}

		/// <summary>
		/// Moves the chalk back to ogPos and its tilt from 30 to 0 degrees over about 0.2 seconds,
		/// because count grows by five times the frame time.
		/// </summary>
		IEnumerator<float> YGoBack(Chalk chalk) {
			float count = 0;
			Vector3 startPos = chalk.obj.transform.localPosition;
			Vector3 endPos = chalk.ogPos;
			while(count < 1) {
				count = Mathf.Clamp(count + Time.deltaTime * 5, 0, 1);
				chalk.obj.transform.localPosition = Vector3.Lerp(startPos, endPos, count);
				chalk.obj.transform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(30, 0, count));
				yield return 0;
			}
			yield return 0;
		}
		
		protected override void OnPointerUp (object sender, Vector2 position)
		{
			if (mainChalk.obj != null) {
				// Killing the tagged coroutine first keeps two return tweens from fighting over
				// the same transform.
				MovementEffects.Timing.KillCoroutines("chalk_back");
				MovementEffects.Timing.RunCoroutine(YGoBack(mainChalk), MovementEffects.Segment.LateUpdate, "chalk_back");
				this.oldPos = compVect;
				this.oldChalk = mainChalk;
			}
		}
		
		protected override void OnPointerDown (object sender, Vector2 position)
		{
		}
		
		protected override void OnPointerDrag (object sender, Vector2 position)
		{
			if (mainChalk.obj != null) {
				// The jump to the pointer only happens while the chalk rests exactly at ogPos. The
				// clamped assignment below replaces it either way.
				if(mainChalk.ogPos == mainChalk.obj.transform.localPosition)
				mainChalk.obj.transform.position = position;
				// Chalk tilts to 30 degrees while drawing; a sponge stays upright.
				if (!mainChalk.isSponge)
					mainChalk.obj.transform.localEulerAngles = new Vector3(0, 0, 30);
				
				if(position.x > maxbordx)
					position.x = maxbordx;
				else if(position.x < minbordx)
					position.x = minbordx;
				if(position.y > maxbordy)
					position.y = maxbordy;
				else if(position.y < minbordy)
					position.y = minbordy;
				
				mainChalk.obj.transform.position = position;
				mainChalk.obj.Sprite.sortingOrder = chalkOrder;
				Vector3 pos = transform.position;
				// Shifts to coordinates relative to this object plus half the collider size, so
				// the box's bottom-left corner becomes the origin. For example, with a 4 by 2 box
				// centred here, the point (-2,-1) maps to (0,0).
				position -= new Vector2(pos.x, transform.position.y);
				position += new Vector2(this.box.size.x / 2, this.box.size.y / 2);
				// The first drag sample after a release only records the point; drawing starts
				// from the second sample.
				if(oldPos != compVect)
					DrawLine(this.oldPos, position, mainChalk.scale, mainChalk.color, !mainChalk.isSponge);
				this.oldPos = position;
			}
		}
		
		/// <summary>
		/// Dividing by the board's rect size maps points to the 0 to 1 range that GL.LoadOrtho
		/// expects. A quad of half-width scale is then drawn around the segment. With smooth set, a
		/// second quad 1.3 times wider is drawn at one third alpha to soften the edges.
		/// </summary>
		void DrawLine(Vector2 localStart, Vector2 localEnd, float scale, Color drawcol, bool smooth = false) {
			
			localStart.x = localStart.x / this.width;
			localEnd.x = localEnd.x / this.width;
			localStart.y = localStart.y / this.height;
			localEnd.y = localEnd.y / this.height;

			Graphics.SetRenderTarget (texture);

			GL.PushMatrix();
			GL.LoadOrtho ();
			drawMaterial.SetPass(0);
			GL.Begin(GL.QUADS);
			GL.Color(drawcol);
			Vector2 diffdir = localEnd - localStart;
			// Rotates the segment direction (dx,dy) to its perpendicular (dy,-dx). For example, a
			// horizontal stroke (1,0) yields (0,-1) times scale. A zero-length segment normalizes
			// to zero, so its quad collapses to a point.
			Vector2 dir = new Vector2(diffdir.y, -diffdir.x).normalized * scale;
			Vector3 off1 = (Vector3) (localStart + dir);
			Vector3 off2 = (Vector3) (localStart - dir);
			Vector3 off3 = (Vector3) (localEnd - dir);
			Vector3 off4 = (Vector3) (localEnd + dir);
			GL.Vertex3(off1.x, off1.y, 0);
			GL.Vertex3(off2.x, off2.y, 0);
			GL.Vertex3(off3.x, off3.y, 0);
			GL.Vertex3(off4.x, off4.y, 0);

			if(smooth) {
				Color col = drawcol;
				col.a = col.a / 3;
				GL.Color(col);
				off1 = (Vector3) (localStart + dir * 1.3f);
				off2 = (Vector3) (localStart - dir * 1.3f);
				off3 = (Vector3) (localEnd - dir * 1.3f);
				off4 = (Vector3) (localEnd + dir * 1.3f);
				GL.Vertex3(off1.x, off1.y, 0);
				GL.Vertex3(off2.x, off2.y, 0);
				GL.Vertex3(off3.x, off3.y, 0);
				GL.Vertex3(off4.x, off4.y, 0);
			}

			GL.End();
			GL.PopMatrix();
			Graphics.SetRenderTarget ((RenderTexture) null);
		}
	}
}
