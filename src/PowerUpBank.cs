/*
 * Maps pickup names to PowerUp objects for the scene. The map is built from the serialized
 * PowerUpBankItems, either in Start or on first access. The static methods find the bank with
 * FindObjectOfType and cache it, returning null or false when there is no bank or it holds no
 * items.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpBank : MonoBehaviour
{
    private static PowerUpBank s_Instance;

    [SerializeField]
    List<PowerUpBankItem> PowerUpBankItems = new List<PowerUpBankItem>();
    private Dictionary<string, PowerUp> _powerUps;

    private static PowerUpBank Instance
    {
        get
        {
            if (s_Instance != null) return s_Instance;
            s_Instance = FindObjectOfType<PowerUpBank>();
            if (s_Instance != null)
            {
                return s_Instance;
            }

            return null;
        }
        set
        {
            s_Instance = value;
        }
    }

    private Dictionary<string , PowerUp> PowerUps {
        get 
        {
            // The map is built lazily, so static lookups made before Start still work.
            if (_powerUps != null) { return _powerUps; }

            CreateDictionary();
            return _powerUps;
        }

        set
        {
            _powerUps = value;
        }
    }

    private void CreateDictionary()
    {
        if (PowerUpBankItems != null)
        {
            PowerUps = new Dictionary<string, PowerUp>(PowerUpBankItems.Count);
            foreach (PowerUpBankItem item in PowerUpBankItems)
            {
                // Dictionary.Add throws if two items share a PickupName.
                PowerUps.Add(item.PickupName, item.PowerUpPrefab);
            }
        }
        
    }
    private void Start()
    {
        if (_powerUps == null)
        {
            CreateDictionary();
        }
    }

    public static PowerUp GetRandomPowerUp()
    {
        if (Instance == null || Instance.PowerUpBankItems == null || Instance.PowerUpBankItems.Count == 0)
        {
            return null;
        }
        // Random.Range with integers excludes the upper bound, so a count of 3 yields an index
        // from 0 to 2.
        return Instance.PowerUpBankItems[Random.Range(0, Instance.PowerUps.Count)].PowerUpPrefab;
    }

    public static bool TryGetPowerUp(string name, out PowerUp powerUp)
    {
        if (Instance == null || Instance.PowerUps == null || Instance.PowerUps.Count == 0)
        {
            powerUp = null;
            return false;
        }

        return Instance.PowerUps.TryGetValue(name, out powerUp);
    }

}
