/*
 * Draws a line from copies of a prefab loaded from Resources, each parented under parent and
 * tracked in segments. Sprites are added one per segment or spaced evenly along a line. They are
 * removed near a point, outside a polygon (after a fade), or all at once. parent must be set
 * before any sprite is added.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Tween;
using UnityEngine;

public class Line2D {
  List<GameObject> segments = new List<GameObject>();

  private GameObject obj;
  private float spacing;
  private readonly bool _rotate;
  private GameObject parent;

  /// <summary>
  /// name is the Resources path of the prefab copied for each sprite.
  /// </summary>
  public Line2D(string name = "line", GameObject parent = null, float spacing = 1f, bool rotate = true) {
    obj = Resources.Load<GameObject>(name);
    this.parent = parent;
    this.spacing = spacing;
    this._rotate = rotate;
  }

  /// <summary>
  /// Only alpha changes; each material keeps its RGB color.
  /// </summary>
  public void SetAlpha(float alpha) {
    foreach (var obj in segments) {
      var color = obj.GetComponent<Renderer>().material.color;
      obj.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, alpha);
    }
  }

  public void Clear() {
    foreach (var obj in segments) {
      UnityEngine.Object.Destroy(obj);
    }
    segments.Clear();
  }

  private void AddSprite(Vector3 pos, Quaternion rot) {
    var myObj = UnityEngine.Object.Instantiate(obj);
    myObj.transform.parent = parent.transform;
    myObj.transform.localPosition = pos;
    if(_rotate) myObj.transform.localRotation = rot;
    segments.Add(myObj);
  }

  /// <summary>
  /// Adds one sprite at the midpoint, turned to the segment's direction.
  /// </summary>
  public void AddSegmet(Vector2 p1, Vector2 p2) {
    AddSprite(new Vector3((p1.x + p2.x) / 2, (p1.y + p2.y) / 2),
      Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(p2.y - p1.y, p2.x - p1.x), Vector3.forward));
  }
  
  public void InitSegments(List<Vector2> points) {
    for (int i = 0; i < points.Count - 1; i++) {
      AddContinuousSegmet(points[i], points[i + 1]);
    }
  }
  
  /// <summary>
  /// This adds floor(d / spacing) sprites, each centred in an equal share of the segment. With d =
  /// 3.5 and spacing 1, n = 3, so sprites sit at about 0.58, 1.75 and 2.92 along it. A segment
  /// shorter than spacing adds none.
  /// </summary>
  public void AddContinuousSegmet(Vector2 p1, Vector2 p2) {
    var q = Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(p2.y - p1.y, p2.x - p1.x), Vector3.forward);
    var d = Vector2.Distance(p1, p2);
    var n = Mathf.FloorToInt(d/spacing);
    var dv = (p2 - p1).normalized * d / n;
    for (int i = 0; i < n; i++) {
      AddSprite(dv*i + dv/2 + p1, q);
    }
  }


  /// <summary>
  /// Sprites are measured by local position, then destroyed and removed from the list in the same
  /// pass.
  /// </summary>
  public void EatObstacles(Vector2 center, float radius) {
    segments.RemoveAll(o => {
      if (Vector3.Distance(o.transform.localPosition, center) <= radius) {
        UnityEngine.Object.Destroy(o);
        return true;
      }
      return false;
    });
  }
  
  public void DestroyObstaclesOutside(List<Vector2> polygon) {
    List<GameObject> destroySegments = new List<GameObject>();
    // Sprites outside the polygon leave the list at once, so later calls ignore them; they are
    // destroyed only when the fade ends.
    segments.RemoveAll(o => {
      if (!Geometry.ContainsPoint(polygon, o.transform.localPosition)) {
        destroySegments.Add(o);
        return true;
      }
      return false;
    });
    if (destroySegments.Count > 0) {
      float value = 1f;
      // Tweens value from 1 to 0, setting each removed sprite's color to white with that alpha,
      // then destroys the sprites on completion.
      Go.to(
        TF.a(
          () => value,
          v => {
            value = v;
            var color = new Color(1f, 1f, 1f, v);
            foreach (var segment in destroySegments) {
              segment.GetComponent<Renderer>().material.color = color;
            }
          }),
        0.1f,
        new GoTweenConfig().floatProp("value", 0).onComplete(tween => {
          foreach (var segment in destroySegments) {
            UnityEngine.Object.Destroy(segment);
          }
        }));
    }
  }
}
