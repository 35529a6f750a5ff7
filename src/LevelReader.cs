/*
 * Builds game levels from an SVG text resource. The constructor parses the SVG once, copies each
 * path's stroke color into a Color attribute, and indexes the top-level groups by their inkscape
 * label. LoadLevel then converts one group's outline path into points, scales them to fit the
 * requested size, and passes the outline, the obstacle paths and the image-based mice to the game.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;

public class LevelReader {

  public Dictionary<string, XmlNode> levels = new Dictionary<string, XmlNode>();
  
  public LevelReader() {
    var file = Resources.Load<TextAsset>("levels");
    var xmld = new XmlDocument();
    xmld.XmlResolver = null;
    // Replacing the default namespace with a prefixed one lets unprefixed XPath such as "//path"
    // and "/svg/g" match these elements.
    var fixXml = file.text.Replace("xmlns=\"http://www.w3.org/2000/svg\"", "xmlns:default=\"http://www.w3.org/2000/svg\"");
    xmld.LoadXml(fixXml);
    // The stroke is copied into a plain attribute so that LoadLevel can select paths by color with
    // XPath.
    foreach (XmlNode node in xmld.SelectNodes("//path")) {
      XmlAttribute color = xmld.CreateAttribute("Color");
      color.Value = SvgStyleStroke(node);
      node.Attributes.Append(color);
    }
    foreach (XmlNode level in xmld.SelectNodes("/svg/g")) {
      levels.Add(level.Attributes["inkscape:label"].Value, level);
    }
  }

  public void LoadLevel(string name, Game game, float w, float h) {
    // An unknown name falls back to "1-1", which must therefore exist.
    if (!levels.ContainsKey(name)) {
      Debug.Log("Level not found: " + name);
      name = "1-1";
    }
    XmlNode level = levels[name];
    XmlNode levelPath = level.SelectSingleNode("./path[@Color='#000000']");
    List<Vector2> vectors = PathToVectors(levelPath);
    // min and max form the outline's bounding box, which needs at least one point.
    Vector2 min = vectors.Aggregate(vectors[0], (cur, next) => new Vector2(Mathf.Min(cur.x, next.x), Mathf.Min(cur.y, next.y)));
    Vector2 max = vectors.Aggregate(vectors[0], (cur, next) => new Vector2(Mathf.Max(cur.x, next.x), Mathf.Max(cur.y, next.y)));
    float realW = max.x - min.x;
    float realH = max.y - min.y;
    // For example, a 200 by 100 outline fitted into 10 by 10 gives scales of 0.05 and 0.1; the
    // smaller one, 0.05, keeps the aspect ratio and fits the whole outline.
    float scale = CalculateScale(realW, realH, w, h);
    vectors = vectors.Select(v => (v - min) * scale).ToList();
    vectors = Geometry.RemoveDuplicatesInPoly(vectors);
    game.CreateMesh(vectors);
    foreach (XmlNode obstacle in level.SelectNodes("./path[@Color='#800000']")) {
      // Obstacles reuse the outline's min and scale so that they stay aligned with it.
      game.AddObstacle(PathToVectors(obstacle).Select(v => (v - min) * scale).ToList());
    }
    int mouseNumber = 1;
    foreach (XmlNode enemy in level.SelectNodes("image")) {
      // The mouse type is the image's file name without folders or extension, so ".../mouse.png"
      // gives "mouse".
      string type = enemy.Attributes["xlink:href"].Value.Split('/').Last().Split('\\').Last().Split('.').First();
      float x = float.Parse(enemy.Attributes["x"].Value, CultureInfo.InvariantCulture) + float.Parse(enemy.Attributes["width"].Value, CultureInfo.InvariantCulture) / 2;
      float y = float.Parse(enemy.Attributes["y"].Value, CultureInfo.InvariantCulture) + float.Parse(enemy.Attributes["height"].Value, CultureInfo.InvariantCulture) / 2;
      // The image centre's y is negated to match the flip in PathToVectors.
      Vector2 pos = new Vector2(x, -y);
      pos = (pos - min) * scale;
      game.AddMouse(pos, type, mouseNumber++);
    }
    game.startArea = Geometry.Area(vectors);
  }

  /// <summary>
  /// Reads space-separated tokens of the form "x,y" and starts in relative mode. Each y is negated
  /// because SVG y grows downward. The list is reversed when its signed area is negative, so every
  /// path comes out with the same winding.
  /// </summary>
  private static List<Vector2> PathToVectors(XmlNode path) {
    string[] dPath = path.Attributes["d"].Value.Split(' ');
    Vector2 lastPos = new Vector2(0, 0);
    bool isLocal = true;
    var points = new List<Vector2>();
    foreach (string ct in dPath) {
      // Single-character tokens are commands. Lowercase ones switch to relative coordinates, which
      // are added to the previous point, absolute or relative.
      if (ct.Length == 1) {
        isLocal = ct.ToLower().Equals(ct);
      } else {
        List<float> floats = ct.Split(',').Select(f => float.Parse(f, CultureInfo.InvariantCulture)).ToList();
        Vector2 thisPos = new Vector2(floats[0], floats[1]);
        if (isLocal) {
          thisPos = lastPos + thisPos;
        }
        lastPos = thisPos;
        points.Add(new Vector2(thisPos.x, -thisPos.y));
      }
    }
    if (Geometry.Area(points) < 0) {
      points.Reverse();
    }
    return points;
  }

  private static string SvgStyleStroke(XmlNode path) {
    // This gives the value of the first "stroke" declaration in the style, or an empty string if
    // there is none.
    string style = path.Attributes["style"].Value;
    var value = style.Split(';').Select(s => s.Split(':')).FirstOrDefault(v => v[0] == "stroke");
    if (value != null) return value[1];
    return "";
  }

  private static float CalculateScale(float w, float h, float needw, float needh) {
    float scaleW = needw / w;
    float scaleH = needh / h;
    return Mathf.Min(scaleW, scaleH);
  }

}
