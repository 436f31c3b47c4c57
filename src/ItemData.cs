/*
 * Holds one item's settings: its slot sprite, a 3D prop (mesh, material index, rotation, scale)
 * or, with materialFlag, a plane material, plus its inspection text and its pickup text and
 * character.
 */
using UnityEngine;

//アイテムデータ
public class ItemData : ScriptableObject
{
    [SerializeField]
    public string ItemSpName; //スロット用スプライト名
    [SerializeField]
    public bool materialFlag; //trueでプレーンにマテリアルを表示
    [SerializeField]
    public Material material; //プレーン用マテリアル
    [SerializeField]
    public int ItemMaterial; //プロップ用マテリアル番号
    [SerializeField]
    public Mesh ItemMesh; //プロップ用メッシュ
    [SerializeField]
    public Vector3 ItemPRotate; //プロップの回転
    [SerializeField]
    public float ItemPScale; //プロップのスケール
    [SerializeField]
    [Multiline]
    public string ItemInfo; //詳細テキスト
    [SerializeField]
    [Multiline]
    public string ItemRAT; //取得時テキスト
    [SerializeField]
    public int ItemRAS; //取得時キャラクター
}
