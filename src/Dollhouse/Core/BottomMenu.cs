/*
 * Runs a horizontally scrollable menu strip at the bottom of the scene. Objects are filed by group
 * string in menuObjects, and only the current group's objects sit under an objects container, laid
 * out side by side. Awake builds the wall row and container, and Start hooks camera and focus
 * events that hide the menu. ShowMenu and HideMenu run coroutines that move the camera down and
 * the objects up, or back. Each LateUpdate takes slot offsets from MenuLayout, eases children
 * toward them and applies the drag offset that Slide stores, with inertia and clamping to the
 * camera rectangle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dollhouse.Extensions;
namespace Dollhouse.Core
{
	[FastSerializer.IgnoreFastSerialize]
	public class BottomMenu : MonoSingleton<BottomMenu>
	{
		/// <summary>
		/// Keeps one MenuEntry per child of the container, in sibling order, and gives each a
		/// horizontal slot offset centred on zero.
		/// </summary>
		public class MenuLayout
		{
			public class MenuEntry
			{
				public float localOffset;
				public GameObject gameObject;
			}

			List<MenuEntry> entrys = new List<MenuEntry>();

			public List<MenuEntry> Entrys
			{
				get { return entrys;}
				private set { entrys = value;}
			}

			/// <summary>
			/// Spaces entries evenly and centres them on zero. Example: count 3, spacing 2 gives a
			/// start of -3 - 1 + 2 = -2, so the offsets are -2, 0 and 2, and the method returns 4.
			/// The return value is used as the half-width of the content. Entries past
			/// maxNumberOfObjects keep their old offsets. With no entries it returns spacing / 2.
			/// </summary>
			private float CalculateEntrys(List<MenuEntry> entrys, float spaceBetwenObjects, int maxNumberOfObjects)
			{
				int count = Mathf.Min(maxNumberOfObjects, entrys.Count);

				float currentPos = -(count / 2f * spaceBetwenObjects) - spaceBetwenObjects / 2;

				currentPos += spaceBetwenObjects;

				for(int i = 0; i < count; i++)
				{
					entrys[i].localOffset = currentPos;
					currentPos += spaceBetwenObjects;
				}
				return currentPos;
			}

			/// <summary>
			/// First drops entries whose object was destroyed or moved to another parent, so the
			/// list is never longer than childCount. The loop then extends or overwrites it so that
			/// entry i always refers to child i before the offsets are recalculated.
			/// </summary>
			public float Update(Transform parentTransform, float spaceBetwenObjects, int maxNumberOfObjects)
			{
				// remove missing gameobjects from list
				entrys.RemoveAll((MenuEntry entry) => entry.gameObject == null || entry.gameObject.transform.parent != parentTransform);

				int childCount = parentTransform.childCount;
				for(int i = 0; i < childCount; i++)
				{
					Transform child = parentTransform.GetChild(i);
					if(i >= entrys.Count)
						entrys.Add(new MenuEntry{gameObject = child.gameObject});
					else if(entrys[i].gameObject.transform != child)
						entrys[i].gameObject = child.gameObject;
				}

				return CalculateEntrys(entrys, spaceBetwenObjects, maxNumberOfObjects);
			}

			/// <summary>
			/// Returns null when the object has no entry.
			/// </summary>
			public MenuEntry GetMenuEntry(GameObject target)
			{
				MenuEntry result = entrys.Find((MenuEntry a) => target == a.gameObject);
				return result;
			}
		}

		public interface IMenuLayoutElement
		{
			Vector2 GetOffsetInMenu();

			string GetGroupString();
		}

		/// <summary>
		/// Fixed tile count of the wall strip. It is used both for the strip width and for
		/// maxNumberOfChars.
		/// </summary>
		private const int numberOfWalls = 56;
		private const float menuAnimationSpeed = 3;
		private const float characterAnimationSpeed = 8;
		public Sprite wall;
		public float maxOffset = 1.6f;
		public float spaceBetwenObjects = 2;
		public float yOffset = 0;

		/// <summary>
		/// Shared by LateUpdate, RebuildMenu and AddObjectToCurrentMenu. Each of them calls Update
		/// on the objects container before reading Entrys.
		/// </summary>
		public MenuLayout layout = new MenuLayout();

		private int maxNumberOfChars;

		public event DHMonoBehaviour.Delegate hideMenu;

		public bool IsVisible{ get { return isVisible;}}

		private string currentMenuGroup = "none";
		public string CurrentMenuGroup
		{
			get{ return currentMenuGroup;}
			private set{currentMenuGroup = value;}
		}

		private GameObject walls;
		private GameObject objects;

		/// <summary>
		/// Maps a group string to its objects. Keys are never removed, and RebuildMenu empties and
		/// refills the lists.
		/// </summary>
		public Dictionary<string, List<GameObject>> menuObjects = new Dictionary<string, List<GameObject>>();
		private float width;
		/// <summary>
		/// Horizontal drag velocity set by Slide. LateUpdate adds it to the position each frame and
		/// decays it toward zero.
		/// </summary>
		private float offsetX;
		/// <summary>
		/// Camera Y while the menu is shown: orthographicSize minus one wall height.
		/// </summary>
		private float activeMenuYPos;
		[SerializeField]
		private bool isVisible = false;
		[SerializeField]
		private bool isClosing = false;
		private float wallsWidth;

		private Vector3 hidePosition = new Vector3(-999,-100,0);

		/// <summary>
		/// Set by Slide and cleared at the end of each LateUpdate. While it is set, the edge easing
		/// and the offsetX decay are skipped for that frame.
		/// </summary>
		private bool justSet = false;

		public override void Awake()
		{
			base.Awake();	
			SetupWalls();
		}

		public Dictionary<string, List<GameObject>> GetMenuData()
		{
			return menuObjects;
		}
		
		/// <summary>
		/// If the camera bounds singleton is not there yet, this waits a single frame and then uses
		/// it. It centres the menu under the camera and subscribes to the events that hide the
		/// menu.
		/// </summary>
		private IEnumerator Start()
		{
			if(!MonoSingleton<DHCameraBounds>.Instance)
			{
				yield return null;
			}
			transform.position = new Vector3(MonoSingleton<DHCameraBounds>.Instance.transform.position.x, 0, 0);
			if(wall != null)
			{
				activeMenuYPos = MonoSingleton<DHCameraBounds>.Instance.GameCamera.orthographicSize - wall.bounds.size.y;
			}
			MonoSingleton<DHGameManager>.Instance.unfocused                += HandleUnfocused;			
			ManagerSingleton<DHCameraManager>.Instance.onCameraMoved       += CameraMoved;
			ManagerSingleton<DHCameraManager>.Instance.onUnderMoved        += Slide;
			ManagerSingleton<DHCameraManager>.Instance.onPointerDownUnderMenu  += HideMenuClick;
			ManagerSingleton<DHCameraManager>.Instance.onRoomChanged       += HideMenu;
		}

		/// <summary>
		/// Unsubscribes from the same events that Start subscribed to, skipping any manager that is
		/// already gone.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			if(MonoSingleton<DHGameManager>.Instance != null)
				MonoSingleton<DHGameManager>.Instance.unfocused                -= HandleUnfocused;	
			
			if(ManagerSingleton<DHCameraManager>.Instance != null)
			{
				ManagerSingleton<DHCameraManager>.Instance.onCameraMoved       -= CameraMoved;
				ManagerSingleton<DHCameraManager>.Instance.onUnderMoved        -= Slide;
				ManagerSingleton<DHCameraManager>.Instance.onPointerDownUnderMenu  -= HideMenuClick;
				ManagerSingleton<DHCameraManager>.Instance.onRoomChanged       -= HideMenu;
			}
		}

		private void HideMenuClick(Vector2 pos)
		{
			HideMenu();
		}
		
		private void HideMenu(DHGeneralGameManager.RoomInformations Info)
		{
			HideMenu();
		}

		/// <summary>
		/// Hides the menu on a camera move only while it is visible and there are inputs that are
		/// not on objects.
		/// </summary>
		private void CameraMoved(float xPosition)
		{
			if(isVisible && ManagerSingleton<DHCameraManager>.Instance.InputsWithoutObjects.Count > 0)
			{
				HideMenu();
			}
		}
		

		private void HandleUnfocused(object sender)
		{
			HideMenu(true);
		}

		/// <summary>
		/// Reads wall's bounds, so the sprite must be assigned before Awake. The container starts
		/// two wall heights down. Tiles are placed 0.03 narrower than the sprite so that they
		/// overlap. wallsWidth is half the total strip width, so the tiles are centred on this
		/// transform's x.
		/// </summary>
		private void SetupWalls()
		{
			walls = new GameObject("walls");
			objects = new GameObject("objects");
			objects.transform.parent = walls.transform.parent = transform;
			walls.transform.localPosition = objects.transform.localPosition = Vector3.zero;
			objects.transform.position = new Vector3(objects.transform.position.x, -wall.bounds.size.y *2, objects.transform.position.z);
			float wallWidth = wall.bounds.size.x-0.03f;
			wallsWidth = (numberOfWalls * wallWidth)/2;

			float pos = transform.position.x - wallsWidth + wallWidth/2;
			for(int i = 0; i < numberOfWalls; i++)
			{
				GameObject go = new GameObject(i.ToString());
				go.transform.parent = walls.transform;
				go.transform.position = new Vector3(pos, walls.transform.position.y, walls.transform.position.z);
				
				SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
				renderer.sprite = wall;
				renderer.sortingLayerName = "S_INTERACTIVE";
				renderer.sortingOrder = 3200;
				pos+=wallWidth;
			}
			// Example: with an effective tile width of 2, wallsWidth is 56, so with spacing 2 this
			// is 56 * 56 / 2 = 1568.
			maxNumberOfChars = (int)((wallsWidth * numberOfWalls)/spaceBetwenObjects);
		}

		/// <summary>
		/// Works on a copy of the current inputs. An input whose exact type is DHDraggableObject
		/// triggers hiding unless it has a DHECharacterController. Any other input triggers hiding
		/// when its world y is above 0, so it must be a Component for the cast to work.
		/// </summary>
		bool ShouldHideMenu()
		{
			List<IInput> currentInputs = new List<IInput>(ManagerSingleton<DHCameraManager>.Instance.GetCurrentObjects());
			foreach(var i in currentInputs)
			{
				if(i.GetType() == typeof(DHDraggableObject))
				{
					DHDraggableObject d = i as DHDraggableObject;
					var character = d.GetComponent<DHECharacterController>();
					if(character == null)
					{
						return true;
					}

				}else if(((Component)i).transform.position.y > 0)
					return true;
			}
			return false;
		}

		void LateUpdate()
		{
			if(isVisible)
			{
				if(ShouldHideMenu())
					HideMenu();
			}

			// Objects of the current group that have left the container are put back at the slot
			// nearest to where they are, without snapping.
			if (menuObjects.ContainsKey(currentMenuGroup))
			{
			foreach (GameObject g in menuObjects[currentMenuGroup])
				{
					if (g.transform.parent != objects.transform)
					{
						AddObjectToCurrentMenu(g, true, false);
					}
				}
			}

			Rectangle rect = MonoSingleton<DHCameraBounds>.Instance.Rect;

			width = layout.Update(objects.transform, spaceBetwenObjects, maxNumberOfChars);
			// The content half-width is never less than half the camera width. This keeps the edge
			// checks below from pulling short menus off centre.
			width = Mathf.Max(rect.width/2, width);
			
			int numberOfEntrys = layout.Entrys.Count;
			int numberOfChildren = objects.transform.childCount;
			// update menu entrys
			for(int i = 0; i < numberOfEntrys && i < numberOfChildren; i++)
			{
				GameObject target = objects.transform.GetChild(i).gameObject;
				IMenuLayoutElement layoutElement = target.GetComponent<IMenuLayoutElement>();
				Vector2 offset = layoutElement != null ? layoutElement.GetOffsetInMenu() : Vector2.zero;
				offset.x += layout.Entrys[i].localOffset;
				offset.y += yOffset;
				
				DHECharacterController character = layoutElement as DHECharacterController;

				Vector2 currentPosition = target.transform.localPosition;
				Vector2 direction = offset - currentPosition;
				float speed = characterAnimationSpeed * Time.deltaTime;
				// Moves only when farther away than about 0.39 units (sqrMagnitude 0.15), at
				// characterAnimationSpeed units per second, so objects settle without jitter.
				if(direction.sqrMagnitude > 0.15f)
				{
					target.transform.localPosition = Vector2.MoveTowards(currentPosition, offset, speed);
				}

				// Characters in the menu are kept kinematic with zero velocity so that physics
				// does not pull them out of their slots.
				if(character != null)
				{
					Rigidbody2D rigidbody = character.GetObject<DHDraggableObject>().Physics.Rigidbody2D;
					if(rigidbody.bodyType != RigidbodyType2D.Kinematic)
						rigidbody.bodyType = RigidbodyType2D.Kinematic;
					if(rigidbody.velocity != Vector2.zero)
						rigidbody.velocity = Vector2.zero;
				}
			}
			
			float pos = transform.position.x + offsetX;

			// If applying the offset would leave more than maxOffset of empty space inside the
			// camera at either edge, the drag offset is dropped for this frame.
			if(pos - width > rect.Left.x + maxOffset)
				offsetX = 0;
			if(pos + width < rect.Right.x - maxOffset)
				offsetX = 0;

			transform.position = new Vector3(transform.position.x + offsetX, 0, transform.position.z);

			// Hard clamp: the wall strip's edges may never come inside the camera rectangle.
			if(transform.position.x - wallsWidth > rect.Left.x)
			{
				transform.position = new Vector3(rect.Left.x + wallsWidth, transform.position.y, transform.position.z);
			}
			if(transform.position.x + wallsWidth < rect.Right.x)
			{
				transform.position = new Vector3(rect.Right.x - wallsWidth, transform.position.y, transform.position.z);
			}
			// Without a drag this frame, the content edges ease back to the camera edges at 6 *
			// deltaTime. offsetX decays by 14 * deltaTime per frame. At 60 fps that keeps about
			// 77% of it each frame, and it is snapped to 0 below 0.04.
			if(!justSet)
			{
				if(transform.position.x - width > rect.Left.x)
				{
					transform.position = Vector3.Lerp(transform.position, new Vector3(rect.Left.x + width, transform.position.y, transform.position.z), 6 * Time.deltaTime);
				}
				if(transform.position.x + width < rect.Right.x)
				{
					transform.position = Vector3.Lerp(transform.position, new Vector3(rect.Right.x - width, transform.position.y, transform.position.z), 6 * Time.deltaTime);
				}

				offsetX = Mathf.Lerp(offsetX, 0, 14 * Time.deltaTime);
				if(Mathf.Abs(offsetX) < 0.04f)
				{
					offsetX = 0;
				}
			}
			justSet = false;
		}

		/// <summary>
		/// Pulls every object out of every group, dropping destroyed ones, and re-files each one. A
		/// layout element goes under its own group string, and anything else goes under the current
		/// group.
		/// </summary>
		void RebuildMenu()
		{
			List<GameObject> objs = new List<GameObject>();
			foreach (KeyValuePair<string,List<GameObject>> kvp in menuObjects)
			{
				objs.AddRange(kvp.Value);
				kvp.Value.Clear();
			}

			for(int i = 0,n = objs.Count; i < n; i++)
			{
				if(objs[i] == null)
					continue;

				IMenuLayoutElement el = objs[i].GetComponent<IMenuLayoutElement>();
				if(el != null)
				{
					string group = el.GetGroupString();
					if(!menuObjects.ContainsKey(group))
						menuObjects.Add(group, new List<GameObject>());
					
					menuObjects[group].Add(objs[i]);
				}
				else
				{
					if(!menuObjects.ContainsKey(currentMenuGroup))
						menuObjects.Add(currentMenuGroup, new List<GameObject>());
					
					menuObjects[currentMenuGroup].Add(objs[i]);
				}

			}
	
			// Empties the container by moving each child to hidePosition. The loop relies on
			// FreeTransform taking the child out of the container, or childCount never drops.
			while(objects.transform.childCount > 0)
			{ 
				Transform obj = objects.transform.GetChild(0);
				obj.transform.position = hidePosition;
				DHUtilities.FreeTransform(obj);
			}

			if(!menuObjects.ContainsKey(CurrentMenuGroup))
				menuObjects.Add(CurrentMenuGroup, new List<GameObject>());

			// Repopulates the container with the current group and gives each draggable a high
			// sorting order, active simulation and kinematic physics.
			foreach(GameObject g in menuObjects[CurrentMenuGroup])
			{
				AddObjectToCurrentMenu(g, false, true);
				DHDraggableObject d = g.GetComponent<DHDraggableObject>();
				if(d != null)
				{
					d.UpdateSorting(32000, SpriteLayer.Interactive);
					if(!d.Physics.Rigidbody2D.simulated)
						d.Physics.Rigidbody2D.simulated = true;
					d.Physics.Kinematic = true;
				}

			}

			layout.Update(objects.transform, spaceBetwenObjects, maxNumberOfChars);
			// Snaps to the slot x at y 0, without GetOffsetInMenu. LateUpdate then moves each
			// object the rest of the way to its element offset.
			foreach(MenuLayout.MenuEntry e in layout.Entrys)
			{
				e.gameObject.transform.localPosition = new Vector3(e.localOffset, 0, e.gameObject.transform.localPosition.z);
			}			
		}
		
		/// <summary>
		/// With toClosest, the object is inserted next to the child nearest in world x. Example:
		/// children at x 0, 2 and 4 and the object at 2.6 give the nearest child x 2 at index 1.
		/// Because 2 &lt; 2.6 the index becomes 2, so the object lands between 2 and 4. Otherwise
		/// it goes to index 0. With snap, it jumps straight to its slot plus any element offset.
		/// </summary>
		void AddObjectToCurrentMenu(GameObject obj, bool toClosest = false, bool snap = true)
		{
			// works with GameObject, because the menu can contain non-input object
			int numberOfObjects = objects.transform.childCount;

			int index = 0;
			if(toClosest && numberOfObjects > 0)
			{
				List<Transform> children = new List<Transform>();
				for(int i = 0; i < numberOfObjects; i++)
				{
					children.Add(objects.transform.GetChild(i));
				}

				Transform closestObject = children.Aggregate((Transform x, Transform y) => (Mathf.Abs(x.position.x - obj.transform.position.x) < Mathf.Abs(y.position.x - obj.transform.position.x)) ? x : y);
				index = closestObject.GetSiblingIndex();
				if(closestObject.transform.position.x < obj.transform.position.x)
					index++;
			}
			obj.transform.SetParent(objects.transform);
			obj.transform.SetSiblingIndex(index);
			layout.Update(objects.transform, spaceBetwenObjects, maxNumberOfChars);
			if(snap)
			{
				MenuLayout.MenuEntry entry = layout.GetMenuEntry(obj);
				if(obj != null)
				{
					GameObject go = entry.gameObject;
					IMenuLayoutElement menuObject = go.GetComponent<IMenuLayoutElement>();
					if(menuObject != null)
					{
						go.transform.localPosition = new Vector2(entry.localOffset,0) + menuObject.GetOffsetInMenu();
					}else
					{
						go.transform.localPosition = new Vector2(entry.localOffset,0);
					}
				}
			}
		}

		public void AddObjectToMenu(string group, GameObject obj, bool toClosest, bool snap = true)
		{
			// While the active group is "DELETE", added objects are destroyed instead of stored.
			if(GetActiveGroup() == "DELETE")
			{
				Destroy(obj);
				return;
			}
			if(string.IsNullOrEmpty(group))
				group = CurrentMenuGroup;

			if(!menuObjects.ContainsKey(group))
				menuObjects.Add(group, new List<GameObject>());

			// Duplicates are not checked, so adding the same object twice lists it twice.
			menuObjects[group].Add(obj);
			
			if(CurrentMenuGroup == group)
			{
				AddObjectToCurrentMenu(obj, toClosest, snap);
			}
			else
			{
				// An object in an inactive group is detached and parked at hidePosition until its
				// group becomes current.
				obj.transform.SetParent(null);
				obj.transform.position = hidePosition;
			}
			
		}

		public void AddMenuGroup(string group)
		{
			if(!menuObjects.ContainsKey(group))
				menuObjects.Add(group, new List<GameObject>());
		}
		
		/// <summary>
		/// Ignored while visible or while the hide animation is still running. The rebuild happens
		/// before the show animation starts.
		/// </summary>
		public void ShowMenu()
		{
			if(isVisible)
				return;

			if(isClosing)
				return;

			RebuildMenu();
			StopAllCoroutines();		
			StartCoroutine(YShowMenu());		
		}

		public void HideMenu(bool instant = false)
		{
			if(!isVisible)
			{
				return;
			}
			if(!instant)
			{
				StopAllCoroutines();
				StartCoroutine(YHideMenu());
			}else
			{
				// The instant path jumps the camera to orthographicSize and the container to one
				// wall height down with no animation. Listeners get true here and false from the
				// animated path.
				MonoSingleton<DHCameraBounds>.Instance.transform.position = new Vector3(MonoSingleton<DHCameraBounds>.Instance.transform.position.x, MonoSingleton<DHCameraBounds>.Instance.GameCamera.orthographicSize, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				objects.transform.position = new Vector3(objects.transform.position.x, -wall.bounds.size.y, objects.transform.position.z);
				isVisible = false;
				if(hideMenu != null){hideMenu(true);}
			}

		}

		/// <summary>
		/// Setting the same group again does nothing, so no rebuild happens.
		/// </summary>
		public void SetActiveMenuGroup(string group)
		{
			if(group == CurrentMenuGroup)
				return;

			CurrentMenuGroup = group;
			RebuildMenu();
		}

		public string GetActiveGroup()
		{
			return CurrentMenuGroup;
		}

		/// <summary>
		/// Converts the screen delta to world units as the difference between two screen points,
		/// with its sign negated. The local offsetX hides the field until the final assignment.
		/// </summary>
		public void Slide(Vector2 positionDelta)
		{
			Camera cam = MonoSingleton<DHGameManager>.Instance.gameCamera;

			float offsetX = cam.ScreenToWorldPoint(Vector2.zero).x - cam.ScreenToWorldPoint(positionDelta).x;
			// update menu
			if(MonoSingleton<DHCameraBounds>.Instance == null)
				return;

			Rectangle rect = MonoSingleton<DHCameraBounds>.Instance.Rect;
			
			float newPos = transform.position.x + offsetX;
			// move with a harder resistence
			if(transform.position.x - width > rect.Left.x)
			{
				offsetX /= 4;
			}
			if(transform.position.x + width < rect.Right.x)
			{
				offsetX /= 4;
			}
			newPos = transform.position.x + offsetX;
			if(newPos - width > rect.Left.x)
			{
				newPos = rect.Left.x + width;
			}
			if(newPos + width < rect.Right.x)
			{
				newPos = rect.Right.x - width;
			}
			// Keeps the stored offset within maxOffset of the move that the edge clamp allows.
			// Example: width 10, camera -8..8, x 2 and offset 1 give newPos -8 + 10 = 2. The range
			// is then -1.6..1.6, so the offset stays 1.
			offsetX = Mathf.Clamp(offsetX, newPos - transform.position.x - maxOffset, newPos - transform.position.x + maxOffset);
			this.offsetX = offsetX;
			justSet = true;
		}

		/// <summary>
		/// Tries the given group first and then every group, and removes only the first match it
		/// finds.
		/// </summary>
		public void RemoveObjectFromMenu(string group, GameObject obj)
		{
			if(menuObjects.ContainsKey(group))
				if(menuObjects[group].Remove(obj))
					return;

			foreach(var kvp in menuObjects)
			{
				if(kvp.Value.Remove(obj))
					return;
			}
		}

		// Always check the group first!
		public bool ContainsObject(string group, GameObject obj)
		{
			if(menuObjects.ContainsKey(group))
				if(menuObjects[group].Contains(obj))
					return true;

			foreach(var kvp in menuObjects)
			{
				if(kvp.Value.Contains(obj))
					return true;
			}
			return false;
		}

		public bool ContainsObjectSlowCheck(GameObject obj)
		{
			foreach(var kvp in menuObjects)
			{
				if(kvp.Value.Contains(obj))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Same search as RemoveObjectFromMenu, but it reports whether anything was removed.
		/// </summary>
		public bool RemoveIfInMenu(string group, GameObject obj)
		{
			if(menuObjects.ContainsKey(group))
				if(menuObjects[group].Remove(obj))
					return true;

			foreach(var kvp in menuObjects)
			{
				if(kvp.Value.Remove(obj))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Stops any show or hide in progress, then hides, switches group and shows again in one
		/// sequence.
		/// </summary>
		public void SwapGroups(string group)
		{
			StopAllCoroutines();
			StartCoroutine(YSwapMenu(group));
		}

		private IEnumerator YShowMenu()
		{
			// Exits before isVisible is set, so a show that is blocked by the current inputs
			// leaves the menu hidden.
			if(ShouldHideMenu())
				yield break;

			// Parks the objects of every other group at hidePosition.
			foreach(var kvp in menuObjects)
			{
				if(kvp.Key != currentMenuGroup)
				{
					foreach(var item in kvp.Value)
					{
						item.transform.position = hidePosition;
					}
				}
			}

			isVisible = true;
			float cameraStartY = MonoSingleton<DHCameraBounds>.Instance.transform.position.y;
			float cameraEndY = activeMenuYPos;
			float objectsStartY = objects.transform.localPosition.y;
			float objectsEndY = -wall.bounds.size.y;

			float progress = 0;
			// Takes about a third of a second at speed 3. Camera x and z are read fresh each frame
			// so that horizontal camera moves are kept while Y is animated.
			while(progress < 1)
			{
				progress += Time.deltaTime * (menuAnimationSpeed);
				if(progress > 1)
					progress = 1;
				Vector3 cameraFrom = new Vector3(MonoSingleton<DHCameraBounds>.Instance.transform.position.x, cameraStartY, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				Vector3 cameraTo = new Vector3(MonoSingleton<DHCameraBounds>.Instance.transform.position.x, cameraEndY, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				
				MonoSingleton<DHCameraBounds>.Instance.transform.position = Vector3.Lerp(cameraFrom, cameraTo, progress);

				Vector3 objectsFrom = new Vector3(objects.transform.localPosition.x, objectsStartY, objects.transform.localPosition.z);
				Vector3 objectsTo = new Vector3(objects.transform.localPosition.x, objectsEndY, objects.transform.localPosition.z);
				objects.transform.localPosition = Vector3.Lerp(objectsFrom, objectsTo, progress);
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator YHideMenu()
		{
			// isVisible drops at once, and isClosing stays set until the loop ends, which keeps
			// ShowMenu out until then.
			isVisible = false;
			isClosing = true;
			if(hideMenu != null){hideMenu(false);}
			float cameraStartY = MonoSingleton<DHCameraBounds>.Instance.transform.position.y;
			float cameraEndY = MonoSingleton<DHCameraBounds>.Instance.GameCamera.orthographicSize;
			float objectsStartY = objects.transform.position.y;
			float objectsEndY = -wall.bounds.size.y *2.5f;

			float progress = 0;
			// progress is not clamped here, but Vector3.Lerp clamps t, so the last frame lands
			// exactly on the targets.
			while(progress <= 1)
			{
				progress += Time.deltaTime * (menuAnimationSpeed);
				Vector3 cameraFrom = new Vector3( MonoSingleton<DHCameraBounds>.Instance.transform.position.x,cameraStartY, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				Vector3 cameraTo = new Vector3(MonoSingleton<DHCameraBounds>.Instance.transform.position.x,cameraEndY, MonoSingleton<DHCameraBounds>.Instance.transform.position.z);
				
				MonoSingleton<DHCameraBounds>.Instance.transform.position = Vector3.Lerp(cameraFrom, cameraTo, progress);

				Vector3 objectsFrom = new Vector3(objects.transform.position.x,objectsStartY, objects.transform.position.z);
				Vector3 objectsTo = new Vector3(objects.transform.position.x,objectsEndY, objects.transform.position.z);
				objects.transform.position = Vector3.Lerp(objectsFrom, objectsTo, progress);
				yield return new WaitForEndOfFrame();
			}
			isClosing = false;
		}

		/// <summary>
		/// Drives the hide and show coroutines inline, passing their yields on to Unity so that
		/// they run in order inside this one coroutine.
		/// </summary>
		private IEnumerator YSwapMenu(string group)
		{
			IEnumerator step = YHideMenu();
			while(step.MoveNext())
				yield return step.Current;
			yield return new WaitForSeconds(0.1f);
			SetActiveMenuGroup(group);
			// move up menu
			step = YShowMenu();
			while(step.MoveNext())
				yield return step.Current;
		}
	}
}
