/*
 * Kinds of product database server a client can see.
 */
namespace Selviria.IoM.ProductDatabase.Protocol {
	public enum ServerType : byte {
		APP_VIA_BLE = 0x00,
		SMART_FARMING_UNIT = 0x01,
	}
}
