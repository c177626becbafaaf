/// <summary>
/// オプションの設定(メモリ上のみ)
/// </summary>
public class OptionData
{
	//サウンドを鳴らすか
	private bool _isSoundOn = true;

	public bool isSoundOn {
		get {return _isSoundOn;}
		set {_isSoundOn = value;}
	}
}
