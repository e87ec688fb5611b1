/*
 * Supplies an IOSFacebook component, obtained through FBComponentFactory, as this loader's
 * Facebook implementation.
 */
using UnityEngine;

namespace Facebook
{
	public class IOSFacebookLoader : FB.CompiledFacebookLoader {
		override protected IFacebook fb { 
			get {
				return FBComponentFactory.GetComponent<IOSFacebook>(IfNotExist.AddNew); 
			}
		}
	}
}
