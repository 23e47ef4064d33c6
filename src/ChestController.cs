/*
 * Shows a chest as open or closed by swapping the sprite on MainSprite and switching the Emmiter
 * object on or off together with it.
 */
using UnityEngine;

	public class ChestController : MonoBehaviour
	{
	    public tk2dSprite MainSprite;
	    public GameObject Emmiter;
	    
	    #region Methods

	        /// <summary>
	        /// True gives the opened sprite with Emmiter active; false gives the closed sprite with
	        /// Emmiter inactive.
	        /// </summary>
	        public void ChangeChestState(bool isActive)
	        {
	            if (isActive)
	            {
	                MainSprite.SetSprite("chest_opened");
	            }
	            else
	            {
	                MainSprite.SetSprite("chest_closed");            
	            }
	            Emmiter.SetActive(isActive);
	        }

	        void Start()
	        {
	        }

	        void Update()
	        {
	        }

	    #endregion


    
    }
