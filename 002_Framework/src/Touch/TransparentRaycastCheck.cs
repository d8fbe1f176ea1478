/*
 * Lets an Image ignore pointer hits on its transparent pixels, so clicks and drags pass through
 * clear areas. Each raycast maps the screen point to a 0–1 position inside the rect, then into the
 * sprite's texture rect, and samples alpha there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Touch
{
    /// <summary>
    /// 透明内容接收点击和滑动事件
    /// </summary>
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(RectTransform))]
    public class TransparentRaycastCheck : MonoBehaviour, ICanvasRaycastFilter
    {
        Image _image;
        Sprite _sprite;
        void Start()
        {
            _image = GetComponent<Image>();
        }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            // Before Start has cached the Image, every point counts as a hit.
            if (!_image)
            {
                return true;
            }

            _sprite = _image.sprite;

            RectTransform transformObj = (RectTransform)transform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(transformObj, sp, eventCamera, out Vector2 localPoint);
            // Moves the pivot-relative point to a bottom-left origin; width 100, pivot 0.5, local
            // x −50 gives 0.
            Vector2 tempPoint = new Vector2(localPoint.x + (transformObj.pivot.x * transformObj.rect.width), localPoint.y + (transformObj.pivot.y * transformObj.rect.height));
            float xProportion = tempPoint.x / transformObj.rect.width;
            float yProportion = tempPoint.y / transformObj.rect.height;
            try
            {
                //获得像素点位置的透明度。
                // The sprite may take only part of its texture, as in an atlas.
                Rect textureRect = _sprite.textureRect;
                //透明度小于0。3则不接收点击和滑动事件
                return _sprite.texture.GetPixelBilinear((textureRect.x + xProportion * textureRect.width) / _sprite.texture.width, (textureRect.y + yProportion * textureRect.height) / _sprite.texture.height).a > 0.3f;
            }
            catch
            {
                // Any failure, such as a null sprite, removes this filter so later raycasts skip
                // the alpha test; this hit is still accepted.
                Destroy(this);
                return true;
            }
        }
    }
}
