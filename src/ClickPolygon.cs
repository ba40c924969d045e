/*
 * Turns a click on this UI object into the index of the tile diamond it lands in, and reports that
 * index to a Lua callback. Start builds one four-point polygon for each child named Land0 to
 * Land8, sized from the first tile's Image and padded by 0.1 units. OnPointerClick maps the click
 * into this RectTransform's local space and tests the polygons in order with an even-odd ray cast.
 * Where diamonds overlap, the lowest index wins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClickPolygon : MonoBehaviour, IPointerClickHandler {
  public SLua.LuaFunction ClickCallFunc;

  //区域列表
  private List<Vector2[]> areaPolygon = new List<Vector2[]>();

  void Start() {
    Image img = null;

    // Children Land0 to Land8 must exist: Find returns null for a missing name, and reading
    // .gameObject from it then throws.
    for (int i = 0; i < 9; i++) {
      GameObject landObj = this.transform.Find("Land" + i).gameObject;
      if (img == null) {
        img = landObj.GetComponent<Image>();
      }

      // Only the first tile's Image is read, so all nine diamonds share one width and height.
      float halfWidth = img.rectTransform.sizeDelta.x * 0.5f + 0.1f;
      float halfHeight = img.rectTransform.sizeDelta.y * 0.5f + 0.1f;
      // Vertices run top, right, bottom, left around the tile's local position, which forms a
      // diamond in this object's units, the units of sizeDelta.
      Vector2[] vArr = new Vector2[4] {
        new Vector2(landObj.transform.localPosition.x, landObj.transform.localPosition.y + halfHeight),
        new Vector2(landObj.transform.localPosition.x + halfWidth, landObj.transform.localPosition.y),
        new Vector2(landObj.transform.localPosition.x, landObj.transform.localPosition.y - halfHeight),
        new Vector2(landObj.transform.localPosition.x - halfWidth, landObj.transform.localPosition.y)
      };
      areaPolygon.Add(vArr);
    }
  }

  //判断某点是否在多边形中的方法
  private static bool _Contains(Vector2[] pVertexs, Vector2 pPoint) {
    // Casts a ray from the point toward +x and counts the edges it crosses; an odd count means
    // inside. The half-open y test skips horizontal edges, so the division below never divides by
    // zero, and a vertex on the ray is counted once.
    var crossNum = 0;
    for (int i = 0, count = pVertexs.Length; i < count; i++) {
      //得到0，1个点
      var point = pVertexs[i];
      // 当i为size-1的时候（也就是最后一个点）， (i + 1) % size = 0,此时获取第一个点
      var nextPoint = i == count - 1 ? pVertexs[0] : pVertexs[i + 1];
      if ((point.y <= pPoint.y && nextPoint.y > pPoint.y) ||
      (point.y > pPoint.y && nextPoint.y <= pPoint.y)
      ) {
        //获取交点在x轴上的坐标
        if (pPoint.x < (point.x + (pPoint.y - point.y) / (nextPoint.y - point.y) * (nextPoint.x - point.x))) {
          crossNum++;
        }
      }
    }
    return (crossNum & 1) == 1;
  }

  public void OnPointerClick(PointerEventData eventData) {
    Camera cam = Camera.allCameras[0];
    // The click comes in screen pixels; the canvas's scale and camera bring it to local units.
    Vector2 point;
    RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)this.transform, eventData.position, eventData.pressEventCamera, out point);
    for (int i = 0; i < areaPolygon.Count; i++) {
      bool ret = _Contains(areaPolygon[i], point);
      if (ret == true) {
        if (ClickCallFunc != null) {
          Debug.Log(eventData.position + "  " + this.transform.position + " isClick:" + ret);
          // Names the tile "BtnRange" plus its index, e.g. BtnRange4 for Land4. A click outside
          // every diamond calls nothing.
          ClickCallFunc.call("BtnRange" + i);
        }
        break;
      }
    }
  }
}
