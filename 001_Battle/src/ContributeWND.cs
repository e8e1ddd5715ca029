/*
 * Shows a window where the player picks one of four town resources (food, water, wood or material)
 * and types an amount on an eleven-key on-screen keypad, then sends all four amounts to the server
 * as a guild contribution. Start reads the default town from GData and SetLabel shows its stock
 * and wires every button. The resource buttons set ResourcesType, which decides which of the four
 * counters setContribute edits, and each counter is capped at the town's stock. Enter posts the
 * four counters; the reply updates the town, guild and member data, the owning Guild_Contribute
 * panel refreshes, and the window destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Guild;
using ObleFen.Utilities.Common;

[AddComponentMenu("")]
public class ContributeWND : MonoBehaviour
{
	public UIDraggablePanel m_Drag;
	public GameObject Border;
	public UIEventListener EnterBtn, ExitBtn;
	/// <summary>
	/// Indices 0 to 9 are digit keys and index 10 deletes the last digit; all eleven must be
	/// assigned, since SetListener uses them without null checks.
	/// </summary>
	public UIEventListener[] NumberBtn = new UIEventListener[11];
	public UIEventListener ResourcesBtn1;
	public UIEventListener ResourcesBtn2;
	public UIEventListener ResourcesBtn3;
	public UIEventListener ResourcesBtn4;
	public UIInput ResourcesInputFood;
	public UIInput ResourcesInputWater;
	public UIInput ResourcesInputWood;
	public UIInput ResourcesInputaterial;
	public UILabel TownFood;
	public UILabel TownWater;
	public UILabel TownWood;
	public UILabel TownIron;
	TownParams getTownData;
	/// <summary>
	/// Set in Start; setContribute caps the amounts against this town's stock, and the server reply
	/// updates it after Enter.
	/// </summary>
	TownUnit TownUnitData;
	/// <summary>
	/// Picks which counter the keypad edits; food is selected until a resource button is clicked.
	/// </summary>
	RESOURCE ResourcesType = RESOURCE.food;
	
	/// <summary>
	/// The four counters hold the amounts as typed and are sent exactly as they stand on Enter,
	/// zeros included.
	/// </summary>
	int FoodNumber = 0;
	
	int WaterNumber = 0;
	
	int WoodNumber = 0;
	
	int IronNumber = 0;
	
	public Guild_Contribute Contribute;
	

	
	/// <summary>
	/// Needs TownUnitData, so it is only called from Start after the town is loaded.
	/// </summary>
	private void SetLabel()
	{
	
		TownFood.text = TownUnitData.nFood.ToString();
		TownWater.text = TownUnitData.nWater.ToString();
		TownWood.text = TownUnitData.nWood.ToString();
		TownIron.text = TownUnitData.nMaterial.ToString();
		SetListener ();

		
	}

	/// <summary>
	/// Sends all four counters even when they are zero. The success callback updates TownUnitData
	/// from the reply, stores the new guild and member units in GData, then has the Contribute
	/// panel re-read them. Contribute must already be set, which Guild_Contribute does when it
	/// loads this window.
	/// </summary>
	void onEnterButtonClick (GameObject recievedActive)
	{
		Dictionary<string, string> findParams = new Dictionary<string, string> ();
		findParams.Add ("food",FoodNumber.ToString());
		findParams.Add ("water",WaterNumber.ToString());
		findParams.Add ("wood",WoodNumber.ToString());
		findParams.Add ("material",IronNumber.ToString());
		RequestFlowManager.postRequest ("guildcontribute_.php", ClientParams.pushSID (findParams), (BaseParams  receivedParams) => {
			GuildContributeResponse getParams = new GuildContributeResponse(receivedParams.jsonObject);
			getParams.updateAboutTownParams(TownUnitData);
			GData.Instance.SetParam<GuildUnit>(getParams.guildUnit);
			GData.Instance.SetParam<GuildMemberUnit>(getParams.selfMemberDetail);
			Contribute.SetGuild();
			Unity3DTools.DestroyGameObject(this.gameObject);

		});
		
	}
	
	void SetListener(){
		if(ExitBtn!=null){

			ExitBtn.onClick= delegate(GameObject x) {
				// Clearing the listener stops a second click from starting another close while the
				// close-sound coroutine runs.
				UIEventListener.Get(x).onClick = null;
				StartCoroutine(DownLoadManage.CloseUISoundEffect(DownLoadManage.SoundEffect.Cancel, this.gameObject, null));
			};
		}
		
		if(EnterBtn!=null){
			EnterBtn.onClick = onEnterButtonClick;
		}
		
		if (ResourcesBtn1!=null)
		{
			ResourcesBtn1.onClick= delegate(GameObject Select) {
				// The border is moved onto the clicked button to show which resource the keypad
				// now edits.
				Border.transform.position = Select.transform.position;
				ResourcesType = RESOURCE.food;
				
			};
		}
		
		if (ResourcesBtn2!=null)
		{
			ResourcesBtn2.onClick= delegate(GameObject Select) {
				Border.transform.position = Select.transform.position;
				ResourcesType = RESOURCE.water;
				
			};
		}
		if (ResourcesBtn3!=null)
		{
			ResourcesBtn3.onClick= delegate(GameObject Select) {
				Border.transform.position = Select.transform.position;
				ResourcesType = RESOURCE.wood;
				
			};
		}
		
		if (ResourcesBtn4!=null)
		{
			ResourcesBtn4.onClick= delegate(GameObject Select) {
				Border.transform.position = Select.transform.position;
				ResourcesType = RESOURCE.material;
				
			};
		}

		
		// Each key passes its own index, so key 10 reaches setContribute as the delete command.
		NumberBtn[0].onClick = delegate(GameObject Key){
			setContribute(0);
						};

		
		NumberBtn[1].onClick = delegate(GameObject Key){
			setContribute(1);
			};
		
		NumberBtn[2].onClick = delegate(GameObject Key){
			setContribute(2);
		};
		NumberBtn[3].onClick = delegate(GameObject Key){
			setContribute(3);
		};
		
		NumberBtn[4].onClick = delegate(GameObject Key){
			setContribute(4);
		};
		
		NumberBtn[5].onClick = delegate(GameObject Key){
			setContribute(5);
		};
		NumberBtn[6].onClick = delegate(GameObject Key){
			setContribute(6);
		};
		
		NumberBtn[7].onClick = delegate(GameObject Key){
			setContribute(7);
		};
		
		NumberBtn[8].onClick = delegate(GameObject Key){
			setContribute(8);
		};
		
		NumberBtn[9].onClick = delegate(GameObject Key){
			setContribute(9);
		};
		
		NumberBtn[10].onClick = delegate(GameObject Key){
			setContribute(10);
		};



	}


	/// <summary>
	/// A digit is shifted in: with FoodNumber 12, key 3 gives 123, and if the town holds 100 food
	/// the value drops to 100. Key 10 divides by 10 with integer division, so 123 becomes 12 and 0
	/// stays 0.
	/// </summary>
	void setContribute(int Number){
		switch(ResourcesType){

			case RESOURCE.food:
				// Key 10 always fails this test and falls to the delete branch; digits are also
				// ignored once the label has reached maxChars, while delete still works.
				if(ResourcesInputFood.label.text.Length<ResourcesInputFood.maxChars && Number<10){
					FoodNumber = (FoodNumber*10) + Number;
					// After a cap, later digits overshoot and are capped again: with a cap of 100,
					// 100*10+5 = 1005 becomes 100.
					if(FoodNumber >TownUnitData.nFood){FoodNumber = TownUnitData.nFood;}
					ResourcesInputFood.label.text = FoodNumber.ToString();
				}else{
					if(Number==10){
						FoodNumber = (FoodNumber/10);
						ResourcesInputFood.label.text = FoodNumber.ToString();
					}}
				break;
			case RESOURCE.water:
				if(ResourcesInputWater.label.text.Length<ResourcesInputWater.maxChars && Number<10){
					WaterNumber = (WaterNumber *10) + Number;
					if(WaterNumber>TownUnitData.nWater){WaterNumber = TownUnitData.nWater;}
					ResourcesInputWater.label.text = WaterNumber.ToString();
				}else{
					if(Number==10){
						WaterNumber = (WaterNumber/10);
						ResourcesInputWater.label.text = WaterNumber.ToString();
					}}

				
				break;
			case RESOURCE.wood:
				if(ResourcesInputWood.label.text.Length<ResourcesInputWood.maxChars && Number<10){
					WoodNumber = (WoodNumber *10) + Number;
										if(WoodNumber>TownUnitData.nWood){WoodNumber = TownUnitData.nWood;}
					ResourcesInputWood.label.text = WoodNumber.ToString();
				}else{
					if(Number==10){
						WoodNumber = (WoodNumber/10);
						ResourcesInputWood.label.text = WoodNumber.ToString();
					}}
				
				
				break;
			case RESOURCE.material:
				if(ResourcesInputaterial.label.text.Length<ResourcesInputaterial.maxChars && Number<10){
					// The material amount is kept in IronNumber and is posted under the "material"
					// key.
					IronNumber = (IronNumber*10) + Number;
										if(IronNumber>TownUnitData.nMaterial){IronNumber = TownUnitData.nMaterial;}
					ResourcesInputaterial.label.text = IronNumber.ToString();
					
				}else{
					if(Number==10){
						IronNumber = (IronNumber/10);
						ResourcesInputaterial.label.text = IronNumber.ToString();
					}}
				
				
				break;
		}

	}

	/// <summary>
	/// Must run before any keypad or Enter click, since both read TownUnitData.
	/// </summary>
	void Start ()
	{
		getTownData = GData.Instance.GetParam<TownParams> ();
		TownUnitData = getTownData.GetDefaultTown ();
		SetLabel ();
	}
	
}
