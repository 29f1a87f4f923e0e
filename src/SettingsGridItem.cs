/*
 * A settings grid cell that shows a sprite, toggles its selected marker and stores its index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsGridItem : MonoBehaviour {
	public Image image;
	public GameObject selectedImage;
	public int index;
	public void setSprite (Sprite sprite) {
		this.image.sprite=sprite;
	}
	
	public void setSelectedState(bool state){
		selectedImage.SetActive(state);
	}
	public void setIndex (int index) {
		this.index=index;
	}
}
