using System;
using TelvaLio.Services;
using TelvaLio.Foundation;
using System.Xml;

namespace TelvaLio.Services.Power
{
	/// <summary>
	/// Client for communicating with the Power service.
	/// This class is thread safe and allows observing battery statistics of a measurement laptop.
	/// 
	/// In general operations on the client are rather senseless, as any laptop available to this point is
	/// capable to run the desired reproducible measurements on battery as well as on external power, therefore no enforcement
	/// or modification on the battery state is provided.
	/// 
	/// Connect may not be called concurrently with other operations (as defined by base class AClient).
	/// 
	/// This specific client is currently compatible with service version 1.0.x
	/// </summary>
	public class Client : AClient
	{
		/// <summary>
		/// Accepts service versions from 1.0.0 up to, but not including, 2.0.0.
		/// </summary>
		public Client(IClientTransportFactory transportFactory)
			: base(transportFactory, "power", new Version(1, 0, 0), new Version(2, 0, 0))
		{
		}
		
		/// <summary>
		/// See SupplyType Enum
		/// </summary>
		public SupplyType GetSupplyType()
		{
			OperationResult response = Execute("supplyType");
			// "//value" finds the first value element anywhere in the reply document.
			XmlNode stateNode = response.Document.DocumentElement.SelectSingleNode("//value");
			
			if (stateNode != null)
			{
				string supplyType = stateNode.InnerText;
				// Text without a binding raises ArgumentException instead of an operation
				// exception.
				return SUPPLYTYPE_BINDER.GetEnumValue(supplyType);
			}
			else
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName);
			}
		}
		
		/// <summary>
		/// Returns battery capacity in % (0..100)
		/// </summary>
		public int GetCapacity()
		{
			OperationResult response = Execute("capacity");
			XmlNode stateNode = response.Document.DocumentElement.SelectSingleNode("//value");
			
			if (stateNode != null)
			{
				int batteryState;
				string stateText = stateNode.InnerText;
				// Parsed with the current culture; values outside 0..100 are not rejected.
				if (!int.TryParse(stateText, out batteryState))
				{
					throw new OperationLogicException(response, "Invalid capacity received");
				}
				
				return batteryState;
			}
			else
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName);
			}
		}
		
		/// <summary>
		/// See BatteryState Enum
		/// </summary>
		public BatteryState GetBatteryState()
		{
			OperationResult response = Execute("batteryState");
			XmlNode stateNode = response.Document.DocumentElement.SelectSingleNode("//value");
			
			if (stateNode != null)
			{
				string state = stateNode.InnerText;
				return BATTERYSTATE_BINDER.GetEnumValue(state);
			}
			else
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName);
			}
		}
		
		/// <summary>
		/// Returns remaining battery time until empty in seconds
		/// </summary>
		public int GetRemainingTime()
		{
			OperationResult response = Execute("remainingTime");
			XmlNode stateNode = response.Document.DocumentElement.SelectSingleNode("//value");
			
			if (stateNode != null)
			{
				int remainingTime;
				string stateText = stateNode.InnerText;
				// Units are seconds by contract; negative values are passed through.
				if (!int.TryParse(stateText, out remainingTime))
				{
					throw new OperationLogicException(response, "Invalid remaining time received");
				}
				
				return remainingTime;
			}
			else
			{
				throw new OperationLogicException(response.ServiceRecord, response.OperationName);
			}
		}
		
		private static readonly EnumBinder<SupplyType> SUPPLYTYPE_BINDER;
		private static readonly EnumBinder<BatteryState> BATTERYSTATE_BINDER;
		
		/// <summary>
		/// Bindings are written once here and only read afterwards, so concurrent reads from client
		/// calls share them.
		/// </summary>
		static Client()
		{
			SUPPLYTYPE_BINDER = new EnumBinder<SupplyType>();
			SUPPLYTYPE_BINDER.Bind("Battery", SupplyType.Battery);
			SUPPLYTYPE_BINDER.Bind("ExternalBattery", SupplyType.ExternalBattery);
			SUPPLYTYPE_BINDER.Bind("ExternalDC", SupplyType.ExternalDC);
			SUPPLYTYPE_BINDER.Bind("Charger", SupplyType.Charger);
			
			BATTERYSTATE_BINDER = new EnumBinder<BatteryState>();
			BATTERYSTATE_BINDER.Bind("OK", BatteryState.OK);
			BATTERYSTATE_BINDER.Bind("Low", BatteryState.Low);
			BATTERYSTATE_BINDER.Bind("Critical", BatteryState.Critical);
			BATTERYSTATE_BINDER.Bind("CallItADay", BatteryState.CallItADay);
		}
	}
}
