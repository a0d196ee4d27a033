using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One lunchbox of the gallery and its files on disk. Each item is kept under
/// GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES as "GalleryItem_{index}_..." files: five PNG
/// textures (thumbnail, thumbnail with stickers, full resolution surface, full resolution stickers,
/// glitter mask) and a text file holding the lunchbox shape id. The textures are loaded on demand
/// and released by the Clean methods; the files stay until DeleteItem.
/// </summary>
public class GalleryItemData
{
	public const string LUNCHBOX_SHAPE_KEY = "LUNCHBOX_SHAPE_KEY";
	public const string HIGH_RES_TEXTURE_KEY = "HIGH_RES_TEXTURE_KEY";
	public const string HIGH_RES_TEXTURE_STICKER_KEY = "HIGH_RES_TEXTURE_STICKER_KEY";
	public const string THUMBNAIL_TEXTURE_STICKER_KEY = "THUMBNAIL_TEXTURE_STICKER_KEY";
	public const string HIGH_RES_GLITTER_KEY = "HIGH_RES_GLITTER_KEY";

	private const string FILE_PREFIX = "GalleryItem_";
	private const string THUMBNAIL_SUFFIX = "_Thumbnail.png";
	private const string THUMBNAIL_STICKERS_SUFFIX = "_ThumbnailStickers.png";
	private const string FULL_RES_SUFFIX = "_FullRes.png";
	private const string FULL_RES_STICKERS_SUFFIX = "_FullResStickers.png";
	private const string GLITTER_SUFFIX = "_Glitter.png";
	private const string SHAPE_SUFFIX = "_Shape.txt";

	private static readonly string[] ALL_SUFFIXES = new string[]
	{
		THUMBNAIL_SUFFIX, THUMBNAIL_STICKERS_SUFFIX, FULL_RES_SUFFIX, FULL_RES_STICKERS_SUFFIX, GLITTER_SUFFIX, SHAPE_SUFFIX
	};

	private int m_ItemIndex;
	private string m_ShapeID;
	private Texture2D m_Thumbnail;
	private Texture2D m_ThumbnailStickerTexture;
	private Texture2D m_ThumbnailGlitter;
	private Texture2D m_FullResolutionTexture;
	private Texture2D m_FullResolutionStickerTexture;
	private Texture2D m_FullResolutionGlitter;

	/// <summary>
	/// An item for a slot already on disk; nothing is read until a Load method or a full
	/// resolution property asks for it.
	/// </summary>
	public GalleryItemData(int itemIndex)
	{
		m_ItemIndex = itemIndex;
	}

	/// <summary>
	/// A new item: the thumbnail and the textures and shape id given in the parameters (keys as in
	/// GalleryItemManager.SaveLunchboxPhotosToGallery) are written to this slot's files at once and
	/// kept in memory.
	/// </summary>
	public GalleryItemData(int itemIndex, Texture2D thumbnail, Dictionary<string, object> parameters)
	{
		m_ItemIndex = itemIndex;
		m_Thumbnail = thumbnail;
		if (parameters != null)
		{
			m_ShapeID = GetParameter(parameters, LUNCHBOX_SHAPE_KEY) as string;
			m_FullResolutionTexture = GetParameter(parameters, HIGH_RES_TEXTURE_KEY) as Texture2D;
			m_FullResolutionStickerTexture = GetParameter(parameters, HIGH_RES_TEXTURE_STICKER_KEY) as Texture2D;
			m_ThumbnailStickerTexture = GetParameter(parameters, THUMBNAIL_TEXTURE_STICKER_KEY) as Texture2D;
			m_FullResolutionGlitter = GetParameter(parameters, HIGH_RES_GLITTER_KEY) as Texture2D;
		}
		m_ThumbnailGlitter = m_FullResolutionGlitter;
		Save();
	}

	/// <summary>
	/// Position of the item in the gallery; setting a new index moves the item's files to the new
	/// slot, so the slots on disk stay in gallery order.
	/// </summary>
	public int ItemIndex
	{
		get { return m_ItemIndex; }
		set
		{
			if (value == m_ItemIndex)
			{
				return;
			}
			string directory = GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES;
			foreach (string suffix in ALL_SUFFIXES)
			{
				if (File.Exists(GetFilePath(m_ItemIndex, suffix)))
				{
					ImageFileManager.DeleteFileFromDisk(directory, GetFileName(value, suffix));
					ImageFileManager.RenameFileFromDisk(directory, GetFileName(m_ItemIndex, suffix), directory, GetFileName(value, suffix));
				}
			}
			m_ItemIndex = value;
		}
	}

	public string ShapeID { get { return m_ShapeID; } }

	public Texture2D Thumbnail { get { return m_Thumbnail; } }

	public Texture2D ThumbnailStickerTexture { get { return m_ThumbnailStickerTexture; } }

	public Texture2D ThumbnailGlitter { get { return m_ThumbnailGlitter; } }

	/// <summary>
	/// The full resolution textures are read from disk the first time they are asked for.
	/// </summary>
	public Texture2D FullResolutionTexture
	{
		get
		{
			if (m_FullResolutionTexture == null)
			{
				m_FullResolutionTexture = LoadTexture(FULL_RES_SUFFIX);
			}
			return m_FullResolutionTexture;
		}
	}

	public Texture2D FullResolutionStickerTexture
	{
		get
		{
			if (m_FullResolutionStickerTexture == null)
			{
				m_FullResolutionStickerTexture = LoadTexture(FULL_RES_STICKERS_SUFFIX);
			}
			return m_FullResolutionStickerTexture;
		}
	}

	public Texture2D FullResolutionGlitter
	{
		get
		{
			if (m_FullResolutionGlitter == null)
			{
				m_FullResolutionGlitter = LoadTexture(GLITTER_SUFFIX);
			}
			return m_FullResolutionGlitter;
		}
	}

	/// <summary>
	/// True when every file of this slot is on disk.
	/// </summary>
	public bool Exist()
	{
		foreach (string suffix in ALL_SUFFIXES)
		{
			if (!File.Exists(GetFilePath(m_ItemIndex, suffix)))
			{
				return false;
			}
		}
		return true;
	}

	public void LoadShapeID()
	{
		string path = GetFilePath(m_ItemIndex, SHAPE_SUFFIX);
		if (File.Exists(path))
		{
			m_ShapeID = File.ReadAllText(path).Trim();
		}
	}

	/// <summary>
	/// Loads the thumbnail and, unless told not to, the thumbnail of the stickers that goes over it.
	/// </summary>
	public void LoadThumbnail(bool withStickers = true)
	{
		if (m_Thumbnail == null)
		{
			m_Thumbnail = LoadTexture(THUMBNAIL_SUFFIX);
		}
		if (withStickers && m_ThumbnailStickerTexture == null)
		{
			m_ThumbnailStickerTexture = LoadTexture(THUMBNAIL_STICKERS_SUFFIX);
		}
	}

	/// <summary>
	/// The glitter mask is saved once and serves both the thumbnail and the full resolution lunchbox.
	/// </summary>
	public void LoadThumbnailGlitter()
	{
		if (m_ThumbnailGlitter == null)
		{
			m_ThumbnailGlitter = LoadTexture(GLITTER_SUFFIX);
		}
	}

	/// <summary>
	/// Drops every texture held in memory; renderers that were given them keep theirs, and the files
	/// stay on disk to be loaded again.
	/// </summary>
	public void CleanItem()
	{
		m_Thumbnail = null;
		m_ThumbnailStickerTexture = null;
		m_ThumbnailGlitter = null;
		CleanFullResolution();
	}

	public void CleanFullResolution()
	{
		m_FullResolutionTexture = null;
		m_FullResolutionStickerTexture = null;
		m_FullResolutionGlitter = null;
	}

	/// <summary>
	/// Removes this slot's files from disk.
	/// </summary>
	public void DeleteItem()
	{
		foreach (string suffix in ALL_SUFFIXES)
		{
			ImageFileManager.DeleteFileFromDisk(GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES, GetFileName(m_ItemIndex, suffix));
		}
	}

	private void Save()
	{
		string directory = GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES;
		if (!Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		SaveTexture(directory, THUMBNAIL_SUFFIX, m_Thumbnail);
		SaveTexture(directory, THUMBNAIL_STICKERS_SUFFIX, m_ThumbnailStickerTexture);
		SaveTexture(directory, FULL_RES_SUFFIX, m_FullResolutionTexture);
		SaveTexture(directory, FULL_RES_STICKERS_SUFFIX, m_FullResolutionStickerTexture);
		SaveTexture(directory, GLITTER_SUFFIX, m_FullResolutionGlitter);
		File.WriteAllText(GetFilePath(m_ItemIndex, SHAPE_SUFFIX), m_ShapeID ?? string.Empty);
	}

	private void SaveTexture(string directory, string suffix, Texture2D texture)
	{
		if (texture != null)
		{
			ImageFileManager.SaveTextureToDisk(directory, GetFileName(m_ItemIndex, suffix), texture);
		}
	}

	/// <summary>
	/// Reads a PNG of this slot into a new texture with alpha, or null when the file is missing.
	/// </summary>
	private Texture2D LoadTexture(string suffix)
	{
		string path = GetFilePath(m_ItemIndex, suffix);
		if (!File.Exists(path))
		{
			return null;
		}
		Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
		texture.LoadImage(File.ReadAllBytes(path));
		texture.name = GetFileName(m_ItemIndex, suffix);
		return texture;
	}

	private static object GetParameter(Dictionary<string, object> parameters, string key)
	{
		object value;
		return parameters.TryGetValue(key, out value) ? value : null;
	}

	private static string GetFileName(int itemIndex, string suffix)
	{
		return FILE_PREFIX + itemIndex + suffix;
	}

	private static string GetFilePath(int itemIndex, string suffix)
	{
		return GameConstants.DIRECTORY_OF_FOOD_GALLERY_IMAGES + Path.DirectorySeparatorChar + GetFileName(itemIndex, suffix);
	}
}
