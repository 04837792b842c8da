/// <summary>
/// レイヤー定数を定義するクラス
/// </summary>
public class LayerConst
{
    /// <summary>
    /// Root name shared by every path below; each LAYER_n is this string, a slash, then "Layer" and
    /// n, so renaming the root means editing all 24 values by hand.
    /// </summary>
    public const string LAYERS  = "Layers";

	/// <summary>
	/// Numbering runs from 1 to 24 with no zero; for example, LAYER_10 is "Layers/Layer10". As
	/// const fields, these values are copied into the code that uses them when it is compiled.
	/// </summary>
	public const string LAYER_1	 = "Layers/Layer1";
	public const string LAYER_2	 = "Layers/Layer2";
	public const string LAYER_3	 = "Layers/Layer3";
	public const string LAYER_4	 = "Layers/Layer4";
	public const string LAYER_5	 = "Layers/Layer5";
	public const string LAYER_6	 = "Layers/Layer6";
	public const string LAYER_7	 = "Layers/Layer7";
	public const string LAYER_8	 = "Layers/Layer8";
	public const string LAYER_9	 = "Layers/Layer9";
	public const string LAYER_10 = "Layers/Layer10";
	public const string LAYER_11 = "Layers/Layer11";
	public const string LAYER_12 = "Layers/Layer12";
	public const string LAYER_13 = "Layers/Layer13";
	public const string LAYER_14 = "Layers/Layer14";
	public const string LAYER_15 = "Layers/Layer15";
	public const string LAYER_16 = "Layers/Layer16";
	public const string LAYER_17 = "Layers/Layer17";
	public const string LAYER_18 = "Layers/Layer18";
	public const string LAYER_19 = "Layers/Layer19";
	public const string LAYER_20 = "Layers/Layer20";
	public const string LAYER_21 = "Layers/Layer21";
	public const string LAYER_22 = "Layers/Layer22";
	public const string LAYER_23 = "Layers/Layer23";
	/// <summary>
	/// Highest numbered path defined in this class.
	/// </summary>
	public const string LAYER_24 = "Layers/Layer24";
}
