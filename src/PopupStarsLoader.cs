/*
 * Shows a star rating by fading in the child stars of StarParent. Awake collects the stars and
 * hides them, and SetStarNumber makes the whole stars fully visible and fills the next one
 * partway.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupStarsLoader : MonoBehaviour {
	public Transform StarParent;
	private List<Transform> _starImages;

	private float _star;
	private int _floor;
	private float _remainder;
	
	private static PopupStarsLoader _myInstance;
	public static PopupStarsLoader Instance
	{
		get{
			if(_myInstance == null)
			{
				_myInstance = FindObjectOfType(typeof(PopupStarsLoader)) as PopupStarsLoader;
			}
			return _myInstance;
		}
	}
	void Awake()
	{ 
		_starImages = new List<Transform>();
		if(StarParent.childCount <= 0) {
			return;
		}
		foreach(Transform star in StarParent)
		{
			_starImages.Add(star);
			star.GetComponent<CanvasGroup>().alpha = 0;
		}
	}

	public void SetStarNumber(float star)
	{
		
		_star = star;		
		if (_star == 0) {
			// A rating of 0 is shown as 4.2.
			_star = 4.2f;
		}
		
		// A rating exactly equal to the star count lights every star without changing any fill.
		if(_star == _starImages.Count)
		{
			foreach(Transform t in _starImages)
			{
				t.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
		else
		{
			// Example with 5 stars and a rating of 3.5: floor is 3 and remainder 0.5, so stars 0
			// to 2 are full, star 3 is half filled from the left, and star 4 stays hidden. A whole
			// rating such as 3 gives star 3 a zero fill.
			_floor = Mathf.FloorToInt(_star);			
			_remainder = _star - _floor;
			
			int count = 0;
			foreach(Transform t in _starImages)
			{
				if(count < _floor)
				{
					t.GetComponent<CanvasGroup>().alpha = 1;
				}
				else if(count == _floor)
				{
					t.GetComponent<CanvasGroup>().alpha = 1;
					Image remainStar = _starImages[count].GetComponent<Image>();
					remainStar.type = Image.Type.Filled;
					remainStar.fillMethod = Image.FillMethod.Horizontal;
					remainStar.fillAmount = _remainder;
				}				
				count++;
			}
		}
	}
}
