using System;
using UnityEngine;

/// <summary>
/// Данные о фотографии
/// </summary>
public class NpcPhotoData
{
    public NpcPhotoData(Texture2D photo, InventoryItem item,  DateTime date)
    {
        Photo = photo;
        Object = item;
        Date = date;
    }    
    public NpcPhotoData(Texture2D photo, NPCAction action, DateTime date)
    {
        Photo = photo;
        Action = action;
        Date = date;
    }

    /* Сама фотография */
    public Texture2D Photo { get; private set; }
    
    /* Действие изображённое на фотографии */
    public NPCAction Action { get; private set; }

    /* Вещь, изображённая на фотографии */
    public InventoryItem Object { get; private set; }

    /* Дата получения фотографии*/
    public DateTime Date { get; private set; }
}
