// Stand-in of the exit-ad API (the ad server that ExitAdAPIManager asks for the ad shown when leaving).
// GET /api/getadsinfo?apid=..&imgtype=.. answers the XML that ExitAdAPIManager parses
// (root/status, root/adsinfo/imgurl, lnkurl, lnklabel); GET /img/exitad.png answers a small blank PNG.
// GameServer routes these two paths here.
using System.Security;

public static class ExitAdApi {

	public const string ADS_INFO_PATH = "/api/getadsinfo";
	public const string IMAGE_PATH = "/img/exitad.png";

	public const string IMAGE_URL = "http://adserver.example" + IMAGE_PATH;
	public const string LINK_URL = "http://adserver.example/app";
	public const string LINK_LABEL = "おやじのなかまアプリをチェック！";

	/**
	 * 8 x 8 white PNG
	 */
	public static readonly byte[] IMAGE = {
		0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
		0x00, 0x00, 0x00, 0x08, 0x00, 0x00, 0x00, 0x08, 0x08, 0x02, 0x00, 0x00, 0x00, 0x4B, 0x6D, 0x29,
		0xDC, 0x00, 0x00, 0x00, 0x0F, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0xF8, 0x8F, 0x03, 0x30,
		0x0C, 0x2D, 0x09, 0x00, 0xBA, 0x1E, 0xBF, 0x41, 0x89, 0xE8, 0xB6, 0xBB, 0x00, 0x00, 0x00, 0x00,
		0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
	};

	public static string GetAdsInfoXml () {
		return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
			+ "<root>"
			+ "<status>1</status>"
			+ "<adsinfo>"
			+ "<imgurl>" + SecurityElement.Escape(IMAGE_URL) + "</imgurl>"
			+ "<lnkurl>" + SecurityElement.Escape(LINK_URL) + "</lnkurl>"
			+ "<lnklabel>" + SecurityElement.Escape(LINK_LABEL) + "</lnklabel>"
			+ "</adsinfo>"
			+ "</root>";
	}
}
