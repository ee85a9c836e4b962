/*
 * Runs the menu for choosing suit and rocket skins. GetSuit and GetRocket act as a catalog,
 * building a fresh descriptor per enum value. Start fills the lists, resumes from the static
 * selections and shows the previews. The scroll buttons wrap around and refresh the mesh,
 * materials, name and buy button. Save commits only free or owned skins to the static fields and
 * PlayerPrefs. Purchases go through OFCStoreWrapper, and its callback refreshes both previews.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinHandler : MonoBehaviour
{
	public enum Suit {
		Standard,
		NASA,
		Diver,
	}

	public enum Rocket {
		Standard,
		Apollo,
		Scuba,
	}

	public static Suit SelectedSuit;
	public static Rocket SelectedRocket;

	public List<SuitSkin> SuitSkins = new List<SuitSkin>();
	public List<RocketSkin> RocketSkins = new List<RocketSkin>();

	public Material VisorMaterial;

	public MeshFilter MenuSuitMesh;
	public MeshFilter MenuRocketMesh;

	public Text SuitName;
	public Text RocketName;

	public GameObject PurchaseButtonSuit;
	public GameObject PurchaseButtonRocket;

	private int selectedRocket = 0;
	private int selectedSuit = 0;

	/// <summary>
	/// Each call builds a new descriptor. Standard leaves ProductId unset, so it is 0 and passes
	/// the below-100 free checks.
	/// </summary>
	public static RocketSkin GetRocket(Rocket rocket)
	{
		switch (rocket)
		{
			case Rocket.Apollo: return new RocketSkin() {
				Name = "Old School", Mesh = "rocket_apollo", Material = "rocket_apollo", NormalMapMaterial = "rocket_apollo_nrm",
				ProductId = OFCProduct.R_ONE
			};
			case Rocket.Scuba: return new RocketSkin() {
				Name = "Scuba-rocket", Mesh = "rocket_scuba", Material = "rocket_scuba_material",
				ProductId = OFCProduct.R_TWO, IgnoreJumpDir = true
			};
			default: return new RocketSkin() {
				Name = "Standard", Mesh = "rocket_standard", Material = "rocket_standard", NormalMapMaterial = "rocket_standard_nrm"
			};
		}
	}

	/// <summary>
	/// Diver sets VisorMaterial to empty, so SetSuit puts its normal-map material in the visor slot
	/// as well.
	/// </summary>
	public static SuitSkin GetSuit(Suit suit)
	{
		switch (suit)
		{
			case Suit.NASA: return new SuitSkin() { Name = "Old School",
				Mesh = "skin_NASA", Material = "NASA_material", NormalMapMaterial = "NASA_material_nrm", LookWeight = 0.1f,
				ProductId = OFCProduct.S_ONE
			};
			case Suit.Diver: return new SuitSkin() { Name = "Deep Sea Diver",
				Mesh = "skin_diver", Material = "diver_material", NormalMapMaterial = "diver_material_nrm", VisorMaterial = string.Empty, LookWeight = 0.1f,
				ProductId = OFCProduct.S_TWO
			};
			default: return new SuitSkin() { Name = "Standard", Mesh = "skin_astronaut", Material = "astronaut", NormalMapMaterial = "astronaut_nrm" };
		}
	}

	// Use this for initialization
	private void Start ()
	{
		// Fills the lists whose counts bound the scroll wrap. Entries follow enum order, so each
		// index casts back to its enum value.
		foreach (Suit suit in Enum.GetValues(typeof(Suit)))
		{ // add suits
			SuitSkin skin = SkinHandler.GetSuit(suit);
			SuitSkins.Add(skin);
		}

		foreach (Rocket rocket in Enum.GetValues(typeof(Rocket)))
		{ // add rockets
			RocketSkin skin = SkinHandler.GetRocket(rocket);
			RocketSkins.Add(skin);
		}

		// Starts the menu on the last committed choice held in the static fields.
		selectedRocket = (int)SelectedRocket;
		selectedSuit = (int)SelectedSuit;

		SetSuit();
		SetRocket();
	}

	public void Save()
	{
		SuitSkin profile = SkinHandler.GetSuit((Suit)selectedSuit);
		RocketSkin rocket = SkinHandler.GetRocket((Rocket)selectedRocket);
		// A skin is committed only if it is free (id below 100) or owned. Otherwise the previous
		// choice stays, even though the preview shows the unowned skin.
		if ((int)rocket.ProductId < 100 || OFCStoreWrapper.OwnsProduct(rocket.ProductId))
		{
			SelectedRocket = (Rocket)selectedRocket;
			PlayerPrefs.SetInt("sSelectedRocket", selectedRocket);
		}
		if ((int)profile.ProductId < 100 || OFCStoreWrapper.OwnsProduct(profile.ProductId))
		{
			SelectedSuit = (Suit)selectedSuit;
			PlayerPrefs.SetInt("sSelectedSuit", selectedSuit);
		}
	}

	public void SuitScrollLeft()
	{
		selectedSuit = wrapSuitIndex(selectedSuit - 1);
		SetSuit();
	}

	public void SuitScrollRight()
	{
		selectedSuit = wrapSuitIndex(selectedSuit + 1);
		SetSuit();
	}

	private void SetSuit()
	{
		SuitSkin skin = SkinHandler.GetSuit((Suit)selectedSuit);

		MenuSuitMesh.mesh = Resources.Load<Mesh>("skins/meshes/" + skin.Mesh);

		// Slot 0 takes the normal-map material, or the base material if there is none. Slot 1
		// takes the visor material, or the normal-map material if the visor is empty.
		Material[] m = new Material[2];
		Material normalMat = Resources.Load<Material>(!String.IsNullOrEmpty(skin.NormalMapMaterial) ? "skins/materials/" + skin.NormalMapMaterial : "skins/materials/" + skin.Material);
		m[0] = normalMat;

		Material visorMat = Resources.Load<Material>(!String.IsNullOrEmpty(skin.VisorMaterial) ? "skins/materials/" + skin.VisorMaterial : "skins/materials/" + skin.NormalMapMaterial);
		Debug.Log(visorMat.name);
		m[1] = visorMat;

		MenuSuitMesh.renderer.materials = m;

		SuitName.text = skin.Name;
		// The buy button shows only for store products not yet owned.
		PurchaseButtonSuit.SetActive((int)skin.ProductId > 100 && !OFCStoreWrapper.OwnsProduct(skin.ProductId));
	}

	public void RocketScrollLeft()
	{
		selectedRocket = wrapRocketIndex(selectedRocket - 1);
		SetRocket();
	}

	public void RocketScrollRight()
	{
		selectedRocket = wrapRocketIndex(selectedRocket + 1);
		SetRocket();
	}

	private void SetRocket()
	{
		RocketSkin skin = SkinHandler.GetRocket((Rocket)selectedRocket);

		MenuRocketMesh.mesh = Resources.Load<Mesh>("skins/meshes/" + skin.Mesh);

		Material normalMat = Resources.Load<Material>(!String.IsNullOrEmpty(skin.NormalMapMaterial) ? "skins/materials/" + skin.NormalMapMaterial : "skins/materials/" + skin.Material);
		MenuRocketMesh.renderer.material = normalMat;

		RocketName.text = skin.Name;
		PurchaseButtonRocket.SetActive((int)skin.ProductId > 100 && !OFCStoreWrapper.OwnsProduct(skin.ProductId));
	}

	public void PurchaseSuit()
	{
		SuitSkin skin = SkinHandler.GetSuit((Suit)selectedSuit);
		Purchase(skin.ProductId);
	}

	public void PurchaseRocket()
	{
		RocketSkin rocket = SkinHandler.GetRocket((Rocket)selectedRocket);
		Purchase(rocket.ProductId);
	}

	private void Purchase(OFCProduct p)
	{
		// Free or already owned products never reach the store.
		if ((int)p < 100 || OFCStoreWrapper.OwnsProduct(p))
		{
			return;
		}

		OFCStoreWrapper.PurchaseItem(p, OnPurchaseComplete);
	}

	/// <summary>
	/// Both previews re-check ownership, so the buy button disappears for the newly owned skin. A
	/// failed purchase changes nothing.
	/// </summary>
	public void OnPurchaseComplete(OFCProduct product, bool success)
	{
		if (!success)
			return;

		SetRocket();
		SetSuit();
	}

	/// <summary>
	/// Wraps one step past either end: with three suits, -1 becomes 2 and 3 becomes 0.
	/// </summary>
	private int wrapSuitIndex(int ind)
	{
		if (ind >= SuitSkins.Count)
		{
			return 0;
		}
		if (ind < 0)
		{
			return SuitSkins.Count - 1;
		}
		return ind;
	}

	private int wrapRocketIndex(int ind)
	{
		if (ind >= RocketSkins.Count)
		{
			return 0;
		}
		if (ind < 0)
		{
			return RocketSkins.Count - 1;
		}
		return ind;
	}
}

/// <summary>
/// Describes a rocket skin. Mesh and material names are resource paths under skins/meshes and
/// skins/materials.
/// </summary>
public class RocketSkin
{
	public string		Name;
	public string 		Mesh;
	public string		Material;
	public string		NormalMapMaterial;
	public OFCProduct	ProductId;
	public bool			IgnoreJumpDir;

	public string		GhostMaterial = "base_ghost";
}

/// <summary>
/// Describes a suit skin with defaults that GetSuit may override; NASA and Diver, for example, set
/// LookWeight to 0.1 instead of 1.
/// </summary>
public class SuitSkin
{
	public string		Name;
	public string		Mesh;
	public string		Material;
	public string		NormalMapMaterial;
	public OFCProduct 	ProductId;
	public float		LookWeight = 1f;
	public string		VisorMaterial = "standard_visor";
	public string		GhostMaterial = "base_ghost";
}
