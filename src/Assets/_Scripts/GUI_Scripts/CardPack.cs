/*
 * One pack tile in the shop: load fills its image, name, price, amount and new marker, and a click
 * records it as PackManager's last clicked pack and shows its data in the shop's pack display.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardPack : MonoBehaviour, IPointerClickHandler
{
    public int id = -1;
    public int price;
    public int amount;

    public Image packImage;
    public Text nameText;
    public Text priceText;
    public Text amountText;

    //Shown on the packs the server marks as new
    public GameObject newMarker;

    private string pack_name;
    private string cards;

    //The image as base64 PNG text
    public void load(int id, string name, string image, int price, string cards, int amount, bool isNew)
    {
        Texture2D tex = new Texture2D(2, 2);
        // The data-URL prefix is cut off so that only base64 PNG data is decoded; LoadImage
        // resizes the 2×2 placeholder texture to the image's size, so the sprite covers the whole
        // picture.
        tex.LoadImage(Convert.FromBase64String(image.Replace("data:image/png;base64,", "")));
        load(id, name, Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)), price, cards, amount, isNew);
    }

    public void load(int id, string name, Sprite image, int price, string cards, int amount, bool isNew)
    {
        this.id = id;
        this.pack_name = name;
        this.price = price;
        this.cards = cards;
        this.amount = amount;

        packImage.sprite = image;
        nameText.text = name;
        priceText.text = "" + price;
        newMarker.SetActive(isNew);
        update();
    }

    public void update()
    {
        amountText.text = "x" + amount;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PackManager.lastClickedPack = this;
        PackManager.current.updateDisplayPack(id, pack_name, packImage.sprite, price, cards, amount);
    }
}
