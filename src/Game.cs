/*
 * Runs one level of a cheese-slicing game: the current cheese outline is kept as a polygon in
 * points, drawn as a mesh with a shadow outline and bounded by an edge collider that CreateMesh
 * rebuilds after every accepted cut. Each frame Update turns the pointer into polygon-local
 * coordinates and, while the button is held, grows a cut path in 0.3-unit steps, with
 * AddCutlineSegment recording in ind the path index of every crossing of the outline. On release
 * FinishCutting hands the path to CutPolygon, which splits the cheese at paired crossings, rejects
 * cuts that touch or separate the non-cat characters, keeps the piece holding them and flies the
 * other pieces off screen. Clear tears down what Init built, so Init can be called again to
 * restart the level. Power-ups change the characters for a while or drop bait objects, and
 * CanPower runs the same checks as StartPower without side effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Views;

using ClipperLib;

public class Game {
	private Mesh mesh;
	private Vector2[] points;
	private Material mat;
	private Material matShadow;
	/// <summary>
	/// Box in local units where the bait coroutines sample random positions; height is also passed
	/// to LoadLevel and to the cheese mesh generators.
	/// </summary>
	private float width = 5.7f;
	private float height = 7.6f;
	private List<Mouse> mouses = new List<Mouse>();
	private List<Obstacle> obstacles = new List<Obstacle>();
	private List<Line2D> obstacleSprites = new List<Line2D>();
	public GameObject polygon;
	private GameObject shadow;
	private GameObject cutLine;
	private Line2D line2d;
	private EdgeCollider2D edgeCollider;
	/// <summary>
	/// Static, so every Game shares it; Init assigns it to the outline collider.
	/// </summary>
	public static PhysicsMaterial2D physicsMaterial;

	private LevelReader levels;

    /// <summary>
    /// Tolerance for treating two points as the same when collecting crossings and building split
    /// polygons.
    /// </summary>
    private const float eps = 1e-5f;
    private GameScreen screen;
    private readonly int _world, _level;
	private string levelName;
	
	/// <summary>
	/// Incremented for each "cat" added and decremented when a cut leaves a cat outside the kept
	/// piece; zero makes cat_bait unavailable.
	/// </summary>
	public int catsLeft = 0;
	/// <summary>
	/// Assigned nowhere in this class; CutPolygon and OnGUI divide by it when turning areas into
	/// progress values.
	/// </summary>
	public float startArea = 0;

	/// <summary>
	/// Area of the current outline, refreshed by CreateMesh.
	/// </summary>
	public float curArea = 0;

	/// <summary>
	/// Reset by Init and incremented by CutPolygon once a path has at least two crossings, even if
	/// the cut is then rejected.
	/// </summary>
	public int cuts = 0;

	/// <summary>
	/// Loads shared assets once, then calls Init; texture and outline color depend on the world,
	/// and levelName, such as "3-5", is what LoadLevel receives.
	/// </summary>
	public Game(GameScreen screen, int world, int level) {
		levelName = world + "-" + level;
		this.screen = screen;
		_world = world;
		_level = level;
		physicsMaterial = Resources.Load<PhysicsMaterial2D>("bounce");
		levels = ModelLocator.GetModelInstance<LevelReader>();
		// The z = 0 plane; Update raycasts the pointer onto it to get world coordinates.
		plane = new Plane(Vector3.back, 0);
		mesh = new Mesh ();
		mat = Resources.Load<Material> ("Materials/Cheese");
		mat.SetTexture(0, Resources.Load<Texture>("Textures/cheese_" + Stats.CheeseColor(world) + "_diffuse"));

		matShadow = Resources.Load<Material> ("Materials/Shadow");
        matShadow.color = Stats.OutlineColor(world);

		Init ();
	}

	/// <summary>
	/// Builds a fresh attempt: resets per-attempt state, creates the polygon, shadow, line and
	/// collider, loads the level into them and sets up particles and tutorial text.
	/// </summary>
	public void Init() {
		// Seeded from world and level, e.g. world 2 level 3 gives 225, so every attempt hands the
		// characters the same child seeds in spawn order.
		random = new System.Random(_world * 111 + _level);
		disableCutting = false;
		cuts = 0;
		catsLeft = 0;
		mouseSoundTime = new TimeInterval(-1000f, 4f, 7f);
		mouseToy = null;
		catToy = null;
		// Clear stops the power coroutines, so their state starts over too.
		isSlow = false;
		smallTime = 0;
		polygon = new GameObject();
		polygon.AddComponent<MeshRenderer>();
		MeshFilter meshFilter = polygon.AddComponent<MeshFilter>();
		// The same mesh object is reused across restarts; CreateMesh later assigns a generated
		// mesh to this filter.
		meshFilter.mesh = mesh;

		shadow = new GameObject ();
		shadow.transform.parent = polygon.transform;
		shadow.AddComponent<MeshRenderer> ();
		shadow.AddComponent<MeshFilter>();

		line2d = new Line2D("line", polygon, 1f, true);
		edgeCollider = polygon.AddComponent<EdgeCollider2D>();
		edgeCollider.sharedMaterial = physicsMaterial;

        polygon.GetComponent<Renderer>().material = mat;
        shadow.GetComponent<Renderer>().material = matShadow;

        levels.LoadLevel(levelName, this, width, height);

        particle = new GameObject();
        
		particle.transform.parent = polygon.transform;
		particleEmmiter = 
			ResourceLoader.Instantiate("Particles/SparkleParticlesSecondary", particle, false).GetComponent<ParticleEmitter>();
		particleSystem = 
			ResourceLoader.Instantiate("Particles/cheese sparks", particle, false).GetComponent<ParticleSystem>();
		// Both effects start off; Update turns them on when a cut begins.
		SetCuttingParticleActive(false);


        // minX to maxY are set only by CreateMesh. Offsets by half the outline's bounding-box
        // span, which centers it when its minimum corner is at the local origin, then lifts it
        // 0.2; e.g. a 4 by 6 outline from (0,0) is placed at (-2, -2.8).
        polygon.transform.position = new Vector3(-(maxX - minX) / 2, -(maxY - minY) / 2 + 0.2f);
        shadow.transform.localPosition = Vector3.zero;

		// Hint text for the first two levels; the next RemoveFinger call hides it.
		if(_world == 1 && _level == 1)
			InfoText("Slice the Cheese!");
		if(_world == 1 && _level == 2)
			InfoText("Slice the Cheese!!!");
    }
	/// <summary>
	/// Shows overlay text and makes hiding it the pending RemoveFinger action, replacing any
	/// earlier one.
	/// </summary>
	private void InfoText(string text) {
		Main.overlayText.gameObject.SetActive(true);
		Main.overlayText.Text = text;
		_removeFinger = () => Main.overlayText.gameObject.SetActive(false);
	}
	/// <summary>
	/// Started with each cut: after 7 seconds with a nonzero state the cut line drops to half
	/// alpha, and at 8.5 seconds the cut is abandoned. If the state returns to 0 sooner, both waits
	/// end at once and the alpha change and StopCutting still run.
	/// </summary>
	private IEnumerator LineFade() {
		float time = Time.time;
		while (state != 0 && Time.time - time < 7 ) {
			yield return null;
		}
		line2d.SetAlpha(0.5f);

		while(state != 0 && Time.time - time < 8.5) {
			yield return null;
		}
		StopCutting ();
		yield break;
	}

    Plane plane;
    private GameObject particle;
    private ParticleEmitter particleEmmiter;
    private ParticleSystem particleSystem;

	Vector3 bottom, top;
    public Vector2 mousePos;
	private Vector2 prevIntersection;

	public GameObject mouseToy;
	public GameObject catToy;
	private TimeInterval mouseSoundTime;
	/// <summary>
	/// The emitter follows the flag directly, but the particle system is only switched off here;
	/// Update switches it on frame by frame while the pointer is over the cheese.
	/// </summary>
	void SetCuttingParticleActive(bool enabled) {
		particleEmmiter.emit = enabled;
		if(!enabled)
			particleSystem.enableEmission = enabled;
	}
	/// <summary>
	/// Undoes Init: stops the cut, destroys characters, obstacles and both cheese objects, and
	/// empties the lists so a later Init starts from nothing.
	/// </summary>
	public void Clear(){
		StopCutting ();
		foreach (var mouse in mouses) {
			GameObject.Destroy(mouse.gameObject);
		}
		foreach(var obstacle in obstacles) {
			obstacle.Destroy();
		}
		foreach(var line in obstacleSprites) {
			line.Clear();
		}
		line2d.Clear();
		obstacles.Clear ();
		obstacleSprites.Clear ();
		mouses.Clear ();
		GameObject.Destroy (polygon);
		GameObject.Destroy (shadow);
		screen.Reset ();
		Main.root.StopAllCoroutines();
	}
	/// <summary>
	/// Spawns one character of the given prefab type as a child of the cheese at a local position
	/// and wires it to this game; tutorial fingers are attached for specific world, level and type
	/// combinations.
	/// </summary>
	public void AddMouse(Vector2 pos, string type, int mouseNumber) {
        
		// The loop body runs exactly once.
		for (int i = 0; i < 1; i++) {
			if(type == "cat")
				catsLeft++;
			
			GameObject mouseObj = ResourceLoader.Instantiate(type, polygon, false);
			
			mouseObj.transform.localPosition = pos;
			var mouse = mouseObj.GetComponent<Mouse>();
			mouse.eatObstacles = EatObstacles;
			// Each character gets its own generator seeded from the level generator, so spawn
			// order decides each seed.
			mouse.random = new System.Random(random.Next());
			mouse.game = this;
			mouses.Add(mouse);
			if(_world == 4 && _level == 1 && type == "jumper")
				AddFinger(mouse, "Tap to jump");
			if(_world == 6 && _level == 1 && type == "mouse3")
				AddFinger(mouse, "Tap to eat");
			if(_world == 1 && _level == 1) {
				GameObject finger = ResourceLoader.Instantiate("finger", polygon, false);
				finger.GetComponentInChildren<Animator>().Play("Cut");
				finger.transform.position = new Vector3(2.15f, 1.83f);
				finger.transform.localRotation = Geometry.AngleToQuaternion(5.72468f);
			}
			if(_world == 1 && _level == 7 && mouseNumber == 1) {
				AddFinger(mouse, "Tap mouse to rotate", true);
				// Cutting stays off until this mouse is tapped; its click runs RemoveFinger, which
				// re-enables it.
				disableCutting = true;
			}
		}
	}
	private System.Random random;
	private bool disableCutting;

	/// <summary>
	/// Points an animated finger at a character and shows the hint; the character's click runs
	/// RemoveFinger, which destroys the finger and the optional hole, hides the text and re-enables
	/// cutting.
	/// </summary>
	void AddFinger(Mouse mouse, string text, bool makeHole = false) {
		GameObject finger = ResourceLoader.Instantiate("finger", polygon, false);
		finger.GetComponentInChildren<Animator>().Play("Point");
		finger.AddComponent<FollowTarget>().target = mouse.gameObject;
		mouse.onClick += RemoveFinger;
		GameObject hole = null;
		if(makeHole) {
			hole = ResourceLoader.Instantiate("hole", polygon, false);
			hole.AddComponent<FollowOnOtherCamera>().target = finger;
		}
		_removeFinger = () => { 
			GameObject.Destroy(finger);
			GameObject.Destroy(hole);
			Main.overlayText.gameObject.SetActive(false);
			disableCutting = false;
		};
		Main.overlayText.gameObject.SetActive(true);
		Main.overlayText.Text = text;
	}
	/// <summary>
	/// The single pending cleanup; each InfoText or AddFinger call overwrites it.
	/// </summary>
	System.Action _removeFinger;
	/// <summary>
	/// Runs the pending cleanup at most once; later calls do nothing until a new one is set.
	/// </summary>
	public void RemoveFinger() {
		if(_removeFinger != null) {
			_removeFinger();
			_removeFinger = null;
		}
	}

	/// <summary>
	/// Each obstacle has a drawn Line2D and a separate Obstacle used for hit tests and distances;
	/// EatObstacles and CutPolygon update the two lists separately.
	/// </summary>
	public void AddObstacle(List<Vector2> points) {
		Line2D line = new Line2D("obstacle", polygon, 0.2f, false);
		line.InitSegments(points);
		obstacleSprites.Add(line);
		Obstacle obstacle = new Obstacle(points, polygon);
		obstacles.Add(obstacle);
	}
	/// <summary>
	/// Given to each character as its eatObstacles callback. It trims the drawn lines, then clips
	/// every obstacle's open polyline by a 30-sided circle with Clipper's difference; each
	/// surviving open piece becomes a new Obstacle, so one obstacle can split in two or vanish when
	/// it lies inside the circle.
	/// </summary>
	private void EatObstacles(Vector2 center, float radius) {
		foreach(var line in obstacleSprites) {
			line.EatObstacles(center, radius);
		}
		List<Obstacle> newObstacles = new List<Obstacle>();
		foreach(var obstacle in obstacles) {
			List<IntPoint> path = ClipperConverter.VectorListToPath(obstacle.points);
			Clipper clipper = new Clipper (0);
			
			// false marks the subject as an open path; Clipper hands back open results only
			// through a PolyTree.
			clipper.AddPath(path, PolyType.ptSubject, false);
			
			List<IntPoint> clip = ClipperConverter.VectorListToPath (Geometry.GenerateCircle(center, radius, 30));
			clipper.AddPath(clip, PolyType.ptClip, true);
			
			PolyTree solution = new PolyTree ();
			clipper.Execute (ClipType.ctDifference, solution);
			List<List<IntPoint>> onlyOpen = Clipper.OpenPathsFromPolyTree(solution);
			foreach(var o in onlyOpen) {
				List<Vector2> _obstacle = ClipperConverter.PathToVectorList(o);
				newObstacles.Add(new Obstacle(_obstacle, polygon));
			}
		
		}
		// Old obstacles are destroyed only after all clipping is done, then the list is swapped
		// for the rebuilt one.
		foreach(var obstacle in obstacles) { 
			obstacle.Destroy();
		}
		obstacles = newObstacles;
	}

	/// <summary>
	/// Makes the given outline the current cheese: removes duplicate points, stores it as points
	/// and curArea, records its bounding box, regenerates cheese and outline meshes and sets the
	/// collider. Needs at least one point, since the bounds are seeded with input[0].
	/// </summary>
	public void CreateMesh(List<Vector2> input) {
        input = Geometry.RemoveDuplicatesInPoly(input);
		points = input.ToArray ();
		
		curArea = Geometry.Area (input);
		minX = input.Aggregate (input [0].x, (m, v) => Mathf.Min (m, v.x));
		maxX = input.Aggregate (input [0].x, (m, v) => Mathf.Max (m, v.x));
		minY = input.Aggregate (input [0].y, (m, v) => Mathf.Min (m, v.y));
		maxY = input.Aggregate (input [0].y, (m, v) => Mathf.Max (m, v.y));
		
		polygon.GetComponent<MeshFilter>().mesh = MeshGenerator.Cheese (input, false, 1f, height);
		shadow.GetComponent<MeshFilter>().mesh = MeshGenerator.Outline (input, false, 1f, 0.05f, -0.01f);
		// The collider needs a closed chain, so the first point is repeated at the end; points
		// stays an open ring because it was copied before this.
		input.Add (input [0]);
		edgeCollider.points = input.ToArray ();
	}

	float minX, maxX, minY, maxY;
	
	/// <summary>
	/// Marks a rejection spot with an X placed in the cheese's local space.
	/// </summary>
	void CancelCut (Vector2 pos) {
        var go = ResourceLoader.Instantiate("X", null, false);
		go.transform.parent = polygon.transform;
		go.transform.localPosition = pos;
	}

	/// <summary>
	/// state is 0 when idle, 2 while a cut is being drawn and -1 after a character was tapped,
	/// which blocks cutting until the button is released.
	/// </summary>
	public void Update () {
		// Paused game: no sounds and no input.
		if (Time.timeScale == 0)
			return;
		if (mouseSoundTime.ExecuteIfPassed())
			Sounds.PlaySound("mouse sounds/mouse sniff2");
		
		Camera camera = Camera.main;
		if (camera == null)
			return;
		
		Ray ray = camera.ScreenPointToRay (Input.mousePosition);
		float enter;
		Vector3 hitPoint;
		if (plane.Raycast(ray, out enter)) {
			//Get the point that is clicked
			hitPoint = ray.GetPoint(enter);
			Debug.DrawRay(ray.origin, ray.direction * enter, Color.green);
		}
		else {
			return;
		}
        mousePos = hitPoint;
		// Subtracting the cheese's world position gives polygon-local coordinates, the space of
		// points and path.
		Vector3 local = hitPoint - polygon.transform.position;
		Vector2 point = new Vector2 (local.x, local.y);
		
        bool contains = ContainsPoint(point);
		if (Input.GetMouseButton (0)) {
			if(state == 0) {
				if(contains) {
					foreach(var mouse in mouses) {
						// A hit within 3 units taps that character and sets state -1, so this
						// press cannot start a cut.
						if(mouse.IntersectsWithPoint(hitPoint, 3f)) {
							mouse.Clicked();
							state = -1;
						}
					}
				}
				if(state == 0 && !disableCutting) {
					// First path point; the line fade timer starts with it.
					path.Add(point);
					state = 2;
					particle.transform.localPosition = point;
					SetCuttingParticleActive(true);
					Main.root.StartCoroutine(LineFade());
				}
			}
			else if(state == 2) {
				particleSystem.enableEmission = contains;
				// Catches up with the pointer in fixed 0.3-unit steps, so a fast move adds several
				// segments in one frame; e.g. a pointer 1.0 away adds three steps and leaves 0.1
				// for later frames.
				while(state == 2 && Vector2.Distance(point, path[path.Count-1]) > 0.3) {
					Vector2 last = path[path.Count-1];
					Vector2 dir = (point - last);
					dir.Normalize();
					dir *= 0.3f;
					Vector2 next = last + dir;
					// On the first step the start is moved back by two steps, or by one if two
					// hits something, so a cut begun right at the edge still crosses it.
					if(path.Count == 1) {
						for(int i = 2; i >= 1; i--) {
							Vector2 p = last - dir*i;
							Vector2? inters = CheckForIntersections(p, last, false);
							if(inters == null) {
								path.Remove(last);
								path.Add(p);
								for(int j = 1; j <= i; j++) {
									AddCutlineSegment(p+dir*(j-1), p+dir*j);
								}
								break;
							}
						}
					}
					particle.transform.localPosition = next;
					// Hitting the cut's own earlier path or an obstacle ends the cut; for
					// obstacles CheckForIntersections runs FinishCutting first, so the path so far
					// may still be applied.
					Vector2? intersecting = CheckForIntersections(last, next, true);
					if(intersecting != null) {
						state = -1;
					}
					if(state == 2)
						AddCutlineSegment(last, next);
					
					// StopCutting puts the state back to 0, so a held button starts a new cut next
					// frame; the X marks where the hit happened.
					if(state != 2) {
						StopCutting();
						if(intersecting != null) 
							CancelCut(intersecting.Value);
					}
				}
			}
		}
		else {
			// Release applies the cut; from state -1 it only resets to 0 through StopCutting.
			FinishCutting();
		}
		for(int i = 0; i < path.Count - 1; i++) {
			Debug.DrawLine(path[i], path[i+1]);
		}
	}
	/// <summary>
	/// Draws one segment and appends it to path, inserting each point where it crosses the outline
	/// and recording those path indices in ind. A hit within eps of an edge's end vertex is
	/// dropped, so a crossing through a vertex counts once, as the start of the next edge.
	/// </summary>
	private void AddCutlineSegment(Vector2 start, Vector2 end) {
		line2d.AddSegmet(start, end);

		int cnt = points.Length;
		List<Vector2> intersections = new List<Vector2>();
		for(int i = 0; i < cnt; i++) {
			Vector2? intersection = Geometry.Intersection(start, end, points[i], points[(i + 1) % cnt]);
			if(intersection != null && Vector2.Distance(intersection.Value, points[(i+1)%cnt]) > eps) {
				intersections.Add(intersection.Value);
			}
		}
		// path's last point equals start whenever this runs, so crossings are ordered by distance
		// from start and ind grows in travel order.
		intersections.Sort(delegate(Vector2 a, Vector2 b) {
			return Vector2.Distance(a, start).CompareTo(Vector2.Distance(b, path[path.Count - 1]));
		});
		foreach(var inter in intersections) {
			ind.Add(path.Count);
			path.Add(inter);
		}
		path.Add(end);
	}
	/// <summary>
	/// Tests a new segment against earlier path segments, skipping the last one since it shares the
	/// start point, then against obstacles; returns the first hit or null.
	/// </summary>
	private Vector2? CheckForIntersections(Vector2 start, Vector2 end, bool finishCuttingOnObstacle) {
		for(int i = 0; i < path.Count - 2; i++) {
			
			Vector2? v = Geometry.Intersection(path[i], path[i+1], start, end);
			if(v != null) {
				return v;
			}
		}
		foreach(var obst in obstacles) {
			Vector2? intersection = obst.IntersectsSegmentResult(start, end);
			if(intersection != null) {
                if(finishCuttingOnObstacle)
				    FinishCutting();
				return intersection;
			}
		}
		return null;
	}

	
	/// <summary>
	/// Cut points in polygon-local space, including the inserted crossing points.
	/// </summary>
	private List<Vector2> path = new List<Vector2>();
	/// <summary>
	/// Ascending indices into path of boundary crossings; consecutive pairs are taken as entry and
	/// exit.
	/// </summary>
	private List<int> ind = new List<int>();
	private int state = 0;
	/// <summary>
	/// If a cut is in progress, extends it past its end, then applies it with CutPolygon. A
	/// rejected cut freezes play and reports a wrong move, returning without StopCutting.
	/// </summary>
	private void FinishCutting() {
        if (state == 2) {
			if(path.Count >= 3) {
				// Extends along the last segment's direction up to twice, stopping at the first
				// hit, so a cut released just short of the edge still crosses it.
				for(int i = 1; i <= 2; i++) {
					Vector2 last = path[path.Count-1];
					Vector2 prev = path[path.Count-2];
					Vector2 dir = (last - prev);
					Vector2? intersection = CheckForIntersections(last, last+dir, false);
					if(intersection == null) {
						AddCutlineSegment(last, last+dir);
					}
					else {
						break;
					}
				}
			}
			
			if (ind.Count > 1) {
				// Starting inside the cheese makes the first crossing an exit; dropping it keeps
				// ind in entry, exit pairs.
				if (ContainsPoint (path [0])) {
					ind.Remove (ind [0]);
				}
				if (!CutPolygon (path)) {
					Sounds.PlaySound("mouse sounds/cartoon_mouse_laughter_version_2");
					// Rejected cut: each rigid body under the cheese is destroyed, and characters
					// among them disabled, before the screen is told.
					var rigidbodies = polygon.GetComponentsInChildren<Rigidbody2D>();
					foreach(var rigidbody in rigidbodies) {
						var mouse = rigidbody.gameObject.GetComponent<Mouse>();
						if(mouse != null) {
							mouse.Disable();
						}
						GameObject.Destroy(rigidbody);
					}
					screen.WrongMove();
					return;
				}
			}
		}
        StopCutting();
    }
    private void StopCutting()
    {
        state = 0;
        path.Clear();
        ind.Clear();
        line2d.Clear();
        SetCuttingParticleActive(false);
    }
	/// <summary>
	/// Shows remaining area as a percentage with one decimal; e.g. curArea 3 of startArea 12 prints
	/// 25.0.
	/// </summary>
	void OnGUI() {
		float percent = curArea / startArea * 100;
		GUI.Label(new Rect(10,10,200,200), percent.ToString("0.0"));
	}

    /// <summary>
    /// Splits the outline along each entry and exit pair, then checks and applies the result.
    /// Returns false with the outline unchanged when a character's radius touches the cut or the
    /// non-cat characters end up in different pieces; otherwise keeps the piece holding them, drops
    /// what lies outside it and animates the other pieces away.
    /// </summary>
    private bool CutPolygon(List<Vector2> path)
    {
        foreach (var i in ind)
        {
            DebugX.DrawPoint(path[i], Color.green, 0.2f, 1f);
        }
        // A single crossing cannot split anything, so it returns true without changes.
        if (ind.Count < 2)
            return true;
        ++cuts;

        var polygons = new List<List<Vector2>>();
        polygons.Add(points.ToList());
        // Each pair goes into whichever current piece has the entry point on one of its edges; a
        // pair whose entry lies on no piece is skipped.
        for (int i = 0; i < ind.Count - 1; i += 2)
        {
            List<Vector2> comp = polygons[0];
            int internalIndex = -1;
            foreach (var polygon in polygons) {
                internalIndex = FindIntersectingIndex(polygon, path[ind[i]]);
                if (internalIndex != -1) {
                    comp = polygon;
                    internalIndex = internalIndex + 1;
                    polygon.Insert(internalIndex, path[ind[i]]);
                    break;
                }
            }
            if (internalIndex == -1) {
                continue;

            }
            polygons.Remove(comp);
            // The exit is looked up on the same piece; if it is inserted at or before the entry,
            // the entry index moves up by one.
            int internalIndex2 = FindIntersectingIndex(comp, path[ind[i + 1]]) + 1;
            comp.Insert(internalIndex2, path[ind[i + 1]]);
            if (internalIndex >= internalIndex2) {
                internalIndex++;
            }
                

            // Both halves start with the cut chord from entry to exit; polygon1 then walks the
            // piece forward from the exit to the entry, polygon2 backward. E.g. square A(0,0)
            // B(1,0) C(1,1) D(0,1) cut at x=0.5 becomes A,E,B,C,X,D; polygon1 closes with D,A and
            // polygon2 with C,B.
            var polygon1 = new List<Vector2>();
            for (int j = ind[i]; j <= ind[i + 1]; j++)
            {
                AddToList(polygon1, path[j]);
            }
            var polygon2 = polygon1.ToList();
            int ns = comp.Count;
            var iter = internalIndex2;
            while (iter % ns != (internalIndex))
            {
                ++iter;
                AddToList(polygon1, comp[iter % ns]);
            }
            iter = internalIndex2 + ns;
            while (iter % ns != internalIndex ) {
                AddToList(polygon2, comp[iter % ns]);
                --iter;
            }

            // Both halves are turned to positive area so every piece shares one orientation.
            if (Geometry.Area(polygon1) < 0) polygon1.Reverse();
            if (Geometry.Area(polygon2) < 0) polygon2.Reverse();
            polygons.Add(polygon1);
            polygons.Add(polygon2);
        }

		// A character whose center is closer than its radius to any chord segment rejects the cut,
		// with an X on the character.
		for (int i = 0; i < ind.Count - 1; i += 2) {
						for (int j = ind [i]; j < ind [i + 1]; j ++) {
								Vector2 a = path [j];
								Vector2 b = path [j + 1];
								foreach (var mouse in mouses) {
										Vector2 center = mouse.gameObject.transform.localPosition;
										float radius = mouse.radius;
										float distance = Geometry.PointSegmentDistance (a, b, center);
										if (distance < radius) {
												Debug.Log ("Mouse on cut path");
												CancelCut (center);
												return false;
										}
								}
						}
				}

        // Counts per piece the characters other than charType 4, the type handled as cats below.
        var mouseCounts = polygons.Select(p => {
            DebugLine(p, new Color32(200, 0, 0, 255));
            int t = 0;
            foreach(var mouse in mouses) {
				if(mouse.charType == 4)
					continue;
                Vector3 pos = mouse.transform.localPosition;
                if (Geometry.ContainsPoint(p, pos)) {
                    ++t;
                }
            }
            return t;
        }).ToArray();
        // Picks the piece with the highest count; ties go to the earliest piece.
        int target = 0;
        for (int i = 1; i < polygons.Count; i++)
        {
            if (mouseCounts[i] > mouseCounts[target])
            {
                target = i;
            }
        }
        var contains = polygons[target];

        // If that piece lacks any of them, they were separated: each one outside it is marked and
        // the cut is rejected.
        if (mouseCounts[target] < mouses.Count(mouse => mouse.charType != 4))
        {
            Debug.Log("Mouses on different sizes");
            foreach (var mouse in mouses) {
                if(mouse.charType == 4)
					continue;
                if (!Geometry.ContainsPoint(contains, mouse.transform.localPosition))
                    CancelCut(mouse.transform.localPosition);
            }
            return false;
        }

        if (mouses.Count == 0)
            contains = polygons[0];
        // Obstacles are kept or dropped by whether their first point lies in the kept piece.
        obstacles.RemoveAll(o =>
        {
            if (!Geometry.ContainsPoint(contains, o.points[0]))
            {
                o.Destroy();
                return true;
            }
            return false;
        });
		foreach(var obstacleSprite in obstacleSprites) {
			obstacleSprite.DestroyObstaclesOutside(contains);
		}

		float additionalDelay = 0f;
		// Cats left outside escape; the cat sound plays only for the first, and the delay becomes
		// 0.2 so the pieces leave after it.
		mouses.RemoveAll(o => {
						if(o.charType != 4)
							return false;
						Vector3 pos = o.transform.localPosition;
						if (!Geometry.ContainsPoint (contains, pos)) {
				--catsLeft;
				o.CatEscape();
				if(additionalDelay == 0)
					Sounds.PlaySound("mouse sounds/cat2");
				additionalDelay = 0.2f;
								return true;
						} else {
								return false;
						}
				});
		if (catToy) {
						Vector3 pos = catToy.transform.localPosition;
						if (!Geometry.ContainsPoint (contains, pos)) {
								GameObject.Destroy (catToy);
								catToy = null;
						}
				}
		if (mouseToy) {
						Vector3 pos = mouseToy.transform.localPosition;
						if (!Geometry.ContainsPoint (contains, pos)) {
								GameObject.Destroy (mouseToy);
								mouseToy = null;
						}
				}

		// Each discarded piece flies off 0.1 seconds after the previous one and reports progress
		// as the removed share of startArea; e.g. startArea 10, curArea 8 and pieces of 2 and 1
		// give 0.4, then 0.5.
		int n = 0;
		float prevArea = curArea;
		if (additionalDelay == 0)
						additionalDelay = 0.1f;
		foreach (var p in polygons) {
						if (p != contains) {
								var go = MeshGenerator.CheeseGo (p, polygon, mat, matShadow, height);
								prevArea -= Geometry.Area (p);
								screen.root.StartCoroutine (CheeseTween (go, 
				                                         n++ * 0.1f + additionalDelay,
				                                         1 - prevArea / startArea)); 
						}
				}
		
        // Replacing the outline last keeps points valid for the checks above.
        CreateMesh(contains);
		return true;
    }
    /// <summary>
    /// Flies a cut piece toward a point at 20% width and 16% height of the screen, two units in
    /// front of the camera, lifting it along z first while turning it and shrinking it to a tenth
    /// over one second. After the delay plus that second it reports progress and destroys the
    /// piece.
    /// </summary>
    private IEnumerator CheeseTween(GameObject piece, float delay, float progress) {
		Camera cam = Camera.main;
		Vector3 target = cam.ScreenToWorldPoint(new Vector3(Screen.width * 0.2f, Screen.height * 0.16f, 2f));
		Vector3[] path = new Vector3[] {new Vector3(0, 0, 0), new Vector3(0, 0, -1.5f), target - piece.transform.position};
		GoSpline gSpline = new GoSpline( path);
		Go.to(piece.transform, 1, new GoTweenConfig().setDelay(delay).positionPath(gSpline, true, GoLookAtType.None).setEaseType(GoEaseType.CubicIn));
		Go.to(piece.transform, 1, new GoTweenConfig().setDelay(delay).localRotation(Quaternion.AngleAxis(150, Vector3.left)).setEaseType(GoEaseType.CubicIn));
		Go.to(piece.transform, 1, new GoTweenConfig().setDelay(delay).scale(new Vector3(.1f, 0.1f, 0.1f)).setEaseType(GoEaseType.CubicIn));
		yield return new WaitForSeconds(delay);
		Sounds.PlaySound("mouse sounds/woosh_2");
		yield return new WaitForSeconds(1);
		screen.SetProgress(progress);
		GameObject.Destroy(piece.gameObject);
		yield break;
	}

    /// <summary>
    /// Returns the index of the first edge, the closing edge included, on which the point lies, or
    /// -1.
    /// </summary>
    private static int FindIntersectingIndex(List<Vector2> polygon, Vector2 point)
    {
        for (int i = 0; i < polygon.Count; i++)
        {
            if (Geometry.PointIsOnSegment(polygon[i], polygon[(i + 1) % polygon.Count], point))
            {
                return i;
            }
        }
        return -1;
    }
    private static void DebugLine(List<Vector2> p, Color color)
    {
        for (int i = 0; i < p.Count; i++)
        {
            Debug.DrawLine(p[i], p[(i + 1) % p.Count], color, 1f);
        }
    }
    /// <summary>
    /// Skips points within eps of the last or the first point, so shared chord ends and the closing
    /// vertex are not duplicated.
    /// </summary>
    private static void AddToList(List<Vector2> list, Vector2 point)
    {
        if (list.Count == 0 || ((Vector2.Distance(list[list.Count - 1], point) > eps) && (Vector2.Distance(list[0], point) > eps)))
            list.Add(point);
    }

    public bool ContainsPoint(Vector2 p)
    {
        return Geometry.ContainsPoint(points.ToList(), p);
    }
	/// <summary>
	/// True while SlowCoroutine runs; both slow powers are refused meanwhile.
	/// </summary>
	private bool isSlow = false;
	/// <summary>
	/// Scales only the characters present when it starts and sets them back to 1 after the wait.
	/// </summary>
	private System.Collections.IEnumerator SlowCoroutine(float value, float time) {
		isSlow = true;
		mouses.ForEach(m => m.speedScale = value);
		yield return new WaitForSeconds(time);
		mouses.ForEach(m => m.speedScale = 1);
		isSlow = false;
	}
	/// <summary>
	/// Time.time until which change_size is refused, six seconds after its last use.
	/// </summary>
	private float smallTime = 0;
    /// <summary>
    /// Runs the named power if its checks pass and returns whether it ran; unknown names return
    /// false.
    /// </summary>
    public bool StartPower(string powerName) {
		switch(powerName) {
		case "slow_time":
			if(isSlow)
				return false;
			Main.root.StartCoroutine(SlowCoroutine(0.5f, 5));
			break;
		case "slow_time_extra":
			if(isSlow)
				return false;
			Main.root.StartCoroutine(SlowCoroutine(0.2f, 10));
			break;
		case "send_mouse_out":
			var availableMouses = mouses.Where(o => o.charType != 4).ToList();
			if(availableMouses.Count <= 1)
				return false;
			// Uses Unity's global random rather than the level-seeded one, so the chosen character
			// varies between attempts.
			Mouse mouseToDispose = availableMouses[UnityEngine.Random.Range(0, availableMouses.Count)];
			mouses.Remove(mouseToDispose);
			mouseToDispose.Poof();
			break;
		case "change_size":
			if(Time.time <= smallTime)
				return false;
			smallTime = Time.time + 6;
			mouses.ForEach(o => o.MakeSmall(0.5f, smallTime));
			break;
		case "mouse_bait":
			if(mouseToy)
				return false;
			Main.root.StartCoroutine(MouseToyCoroutine(8));
			break;
		case "cat_bait":
			if(catToy || catsLeft == 0)
				return false;
			Main.root.StartCoroutine(CatToyCoroutine(8));
			break;
		default:
			return false;
		}
		return true;
	}
    public bool CanPower(string powerName) {
		switch(powerName) {
		case "slow_time":
			if(isSlow)
				return false;
			break;
		case "slow_time_extra":
			if(isSlow)
				return false;
			break;
		case "send_mouse_out":
			var availableMouses = mouses.Where(o => o.charType != 4).ToList();
			if(availableMouses.Count <= 1)
				return false;
			break;
		case "change_size":
			if(Time.time <= smallTime)
				return false;
			break;
		case "mouse_bait":
			if(mouseToy)
				return false;
			break;
		case "cat_bait":
			if(catToy || catsLeft == 0)
				return false;
			break;
		default:
			return false;
		}
		return true;
	}
	/// <summary>
	/// Samples points in the width by height box until one falls inside the cheese, shows the bait
	/// there for the given seconds, then removes it; a cut may already have destroyed it and
	/// cleared the field.
	/// </summary>
	private System.Collections.IEnumerator MouseToyCoroutine(float seconds) {
		Vector2 pos = Vector2.zero;
		while(true) {
			pos = new Vector2(UnityEngine.Random.value * width, UnityEngine.Random.value * height);
			if(ContainsPoint(pos)) {
				break;
			}
		}
		mouseToy = ResourceLoader.Instantiate("mouse_bait", polygon, false);
		mouseToy.transform.localPosition = pos;
		Go.defaultEaseType = GoEaseType.CubicIn;
		mouseToy.transform.scaleFrom(0.3f, mouseToy.transform.localScale * 0.1f, false);
		yield return new WaitForSeconds(seconds);
		if(mouseToy)
			GameObject.Destroy(mouseToy);
		mouseToy = null;
	}
	private System.Collections.IEnumerator CatToyCoroutine(float seconds) {
		Vector2 pos = Vector2.zero;
		while(true) {
			pos = new Vector2(UnityEngine.Random.value * width, UnityEngine.Random.value * height);
			if(ContainsPoint(pos)) {
				break;
			}
		}
        catToy= ResourceLoader.Instantiate("cat_bait", polygon, false);
		catToy.transform.localPosition = pos;
		Go.defaultEaseType = GoEaseType.CubicIn;
		catToy.transform.scaleFrom(0.3f, catToy.transform.localScale * 0.1f, false);
		yield return new WaitForSeconds(seconds);
		if(catToy)
			GameObject.Destroy(catToy);
		catToy = null;
	}
	/// <summary>
	/// Distance to the nearest edge of the collider chain, which includes the closing edge.
	/// </summary>
	public float DistanceFromWalls(Vector2 point) {
		return MinDistFromCollider (point, edgeCollider);
	}
	private static float MinDistFromCollider(Vector2 point, EdgeCollider2D collider) {
		// Returned unchanged when the collider has fewer than two points.
		float min = 100000;
		for (int i = 0; i < collider.points.Length - 1; i++) {
			min = Mathf.Min(min, Geometry.PointSegmentDistance(collider.points[i], collider.points[i + 1], point));
		}
		return min;
	}
	/// <summary>
	/// Minimum over every obstacle's collider; 100000 when there are no obstacles.
	/// </summary>
	public float DistanceFromObstacles(Vector2 point) {
		float min = 100000;
		foreach(var obstacle in obstacles) {
			var collider = obstacle.go.GetComponent<EdgeCollider2D>();
			min = Mathf.Min(min, MinDistFromCollider(point, collider));
		}
		return min;
	}
}
