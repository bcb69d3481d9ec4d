/*
 * Holds one sprite's frame within an atlas, plus its trimmed placement and full source size, read
 * from a parsed table whose "frame", "spriteSourceSize" and "sourceSize" entries carry x, y, w and
 * h numbers. Missing keys fall back: rectangles to (0, 0, 1, 1), sizes to 1 by 1, and numbers to
 * 0.
 */
using UnityEngine;
using System.Collections;

public class SpriteData {
    public string name;
    public Rect frame;
    public Rect spriteSourceSize;
    public Vector2 sourceSize;
    public bool rotated;
    public bool trimmed;
    public bool isItemIcon;

    public SpriteData(string name, Hashtable data, bool isItemIcon = false)
    {
        this.name = name;
        this.frame = LoadRect(data, "frame");
        spriteSourceSize = LoadRect(data, "spriteSourceSize");
        sourceSize = LoadSize(data, "sourceSize");
        this.isItemIcon = isItemIcon;
    }

    private Rect LoadRect(Hashtable data, string key)
    {
        if (data.ContainsKey(key)) {
            // The entry itself must be a Hashtable, or the cast throws.
            Hashtable obj = (Hashtable)data[key];
            float x = LoadFloat(obj, "x");
            float y = LoadFloat(obj, "y");
            float w = LoadFloat(obj, "w");
            float h = LoadFloat(obj, "h");
            return new Rect(x, y, w, h);
        }
        return new Rect(0, 0, 1, 1);
    }

    private Vector2 LoadSize(Hashtable data, string key)
    {
        if (data.ContainsKey(key)) {
            Hashtable obj = (Hashtable)data[key];
            float w = LoadFloat(obj, "w");
            float h = LoadFloat(obj, "h");
            return new Vector2(w, h);
        }
        return new Vector2(1, 1);
    }

    private float LoadFloat(Hashtable data, string key)
    {
        if (data.ContainsKey(key)) {
            // The value must already be a boxed float; unboxing another numeric type throws
            // InvalidCastException.
            return (float)data[key];
        }
        return 0;
    }

    private bool LoadBool(Hashtable data, string key)
    {
        if (data.ContainsKey(key)) {
            return (bool)data[key];
        }
        return false;
    }
}
