using UnityEngine;

/**
 * iPhone Xデバイスの解像度などに対応したユーティリティクラス
 */
public static class IPhoneXGuideLine {
	/** Safe Area X */
	public static float SafeAreaX {
		get {
            return 0;
		}
	}
	/** Safe Area Y */
		
	public static float SafeAreaY {
		get {
            return 0;
		}
	}

	/**
	 * Safe Area Y の画面高さに対する割合を取得
	 * */
	public static float AdjustedScaleY {
		get {
			// Both safe area values are 0, so this is always 0.
			return SafeAreaY / Screen.height;
		}
	}

	/** 
	 * Safe Areaを考慮して x, y のスケールを縮小する
	 * */
	public static void ReduceScaleBySafeAreaY(Transform trans, float manuallyAdjustedScaleY = 0f) {
		var scale = trans.localScale;
		// The same absolute amount is taken from x and y. With only the manual value, a scale of 1
		// and 0.05 become 0.95.
		scale.x -= AdjustedScaleY + manuallyAdjustedScaleY;
		scale.y -= AdjustedScaleY + manuallyAdjustedScaleY;
		trans.localScale = scale;
	}
}
