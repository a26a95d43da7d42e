/*
 * Helpers for item sprites: getIcon casts a loaded object to Sprite, CorrectHDImageId prefixes an
 * id with "hd" unless it is null or already prefixed, and GetSpriteForHDSavely loads a sprite,
 * falling back to the id without the prefix.
 */
using UnityEngine;
using app;
using utils;
using sound;

namespace kitchenLib.uiLib
{
  public static class ItemIcon
  {
    public static Sprite getIcon(Object obj)
    {
      return obj as Sprite;
    }

    public static string CorrectHDImageId(string id)
    {
      if (id == null || id.StartsWith("hd")) return id;
      return "hd" + id;
    }

    /// <summary>
    /// For example, if "hd12" is unavailable but "12" is available, "12" is loaded. If "hd12" is
    /// available but loads null, "12" is tried as well.
    /// </summary>
    public static Sprite GetSpriteForHDSavely(ILibrary library, string id)
    {
      Sprite image = null;

      if (id == null) return null;

      if (!library.isPathAvailable(id) && id.StartsWith("hd"))
      {
        string idNoHd = id.Substring(2);
        if (library.isPathAvailable(idNoHd))
        {
          image = library.createObject<Sprite>(id.Substring(2));
        }
      }
      else
      {
        image = library.createObject<Sprite>(id);
        if (image == null && id.StartsWith("hd"))
        {
          image = library.createObject<Sprite>(id.Substring(2));
        }
      }

      return image;
    }
  }
} // namespace
