/*
 * Holds the costume ticket count in memory: each setter changes it and passes the result to
 * UpdateUI. Nothing bounds it, so SubCount can make it negative.
 */
using UnityEngine;

public class CostumeTicketManager : SingletonMonoBehaviour<CostumeTicketManager>
{
  private int ownCount;

  public int OwnCount
  {
    get { return this.ownCount;  }
  }
	
	private void Awake()
  {
    if(CheckInstance())
    {
      return;
    }
  }

  public void ChangeCount(int count)
  {
    ownCount = count;
    UpdateUI(ownCount);
  }     

  public void AddCount(int count)
  {
    ownCount += count;
    UpdateUI(ownCount);
  }

  public void SubCount(int count)
  {
    ownCount -= count;
    UpdateUI(ownCount);
  }

  private void UpdateUI(int ownCount)
  {
  }
}
