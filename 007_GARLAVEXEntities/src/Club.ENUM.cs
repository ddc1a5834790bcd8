/*
 * Lists button types and sales channels; each channel value is a distinct bit.
 */
namespace GARLAVEX.Entities
{
public enum ButtonType
	{
		Disabled = 0,
	
		Url = 3,
		COMAddin = 7,
	};


public enum ChannelType
	{
		None =   0x00,
		WebStore = 0x01,
		POS   =   0x02,
		Phone =   0x04,
		Kiosk =   0x08,
		Club =    0x10,
	};

}//namespace
