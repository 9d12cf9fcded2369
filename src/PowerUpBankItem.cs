/// <summary>
/// One PowerUpBank entry: the power-up a pickup name stands for.
/// </summary>
[System.Serializable]
public class PowerUpBankItem
{
    public string PickupName;
    public PowerUp PowerUpPrefab;
}
