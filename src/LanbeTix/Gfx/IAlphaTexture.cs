/*
 * Declares what a texture-drawing component must expose: alpha texture, color, material plus
 * MaterialMul and MaterialAdd, texture name, raycastTarget, SetTexture and IsUseAlphaTexture.
 */
using UnityEngine;

namespace LanbeTix.Gfx {
	public interface IAlphaTexture {
// 必須プロパティ
		Texture alphaTexture {get; set;}
		Color color {get; set;}
		Material material {get; set;}
		Material MaterialMul {get; set;}
		Material MaterialAdd {get; set;}
		string TextureName {get; set;}
		bool raycastTarget{get; set;}

// 必須メソッド
		void SetTexture(Texture tex);
		bool IsUseAlphaTexture();
	}
}
