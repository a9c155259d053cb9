/*
 * A plain data model for a loaded level: named string properties plus a list of objects, each with
 * its own properties, origin and rotation. Polygon objects add a vertex list. The constructors
 * start every collection empty, but the public setters can replace them with other lists or null.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace MiveNix.Level {
    public class LevelDefinition {
        public LevelDefinition() {
			Properties = new Dictionary<string, string>();
			Objects = new List<LevelObject>();
        }

		public Dictionary<string, string> Properties { get; set; }
		public List<LevelObject> Objects { get; set; }
    }

    public abstract class LevelObject {
        public LevelObject() {
            Properties = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Properties { get; set; }

        public Vector2 Origin { get; set; }
        public float Rotation { get; set; }
    }

    public class PolygonLevelObject : LevelObject {
        public PolygonLevelObject() {
            Vertices = new List<Vector2>();
        }

        public List<Vector2> Vertices { get; set; }
    }
}
