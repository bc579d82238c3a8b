/*
 * Forces one render queue value onto every non-null shared material found on this object's
 * renderers and its children's, and switches the object on and off around its ParticleSystem.
 * Awake gathers the materials once and applies the value. Play reapplies it, activates the object
 * and plays the ParticleSystem. Stop halts the ParticleSystem and deactivates the object.
 */
using UnityEngine;

public class ParticleRenderQueue : MonoBehaviour
{
    /// <summary>
    /// Written to Material.renderQueue on shared materials, so every other renderer using the same
    /// material gets this queue too.
    /// </summary>
    [SerializeField] private int renderQueue = 0x1b58;

    protected BetterList<Material> materialList = new BetterList<Material>();

    private void  Awake()
    {
        Renderer[] array = this.transform.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < array.Length; i++)
        {
            for (int j = 0; j < array[i].sharedMaterials.Length; j++)
            {
                if (array[i].sharedMaterials[j] != null)
                {
                    this.materialList.Add(array[i].sharedMaterials[j]);
                }
            }
        }
        this.SetRenderQueue();
    }

    public void  SetRenderQueue()
    {
        for (int i = 0; i < this.materialList.size; i++)
        {
            this.materialList[i].renderQueue = this.renderQueue;
        }
    }

    public void  Play()
    {
        this.SetRenderQueue();
        
        // 다이렉트 루트를 타면 오브젝트가 비활성화 되어있기 때문에 시작 하자 마자 Play로 실행 되는것을 방지 합니다.
        this.gameObject.SetActive(true);

        ParticleSystem p = this.transform.GetComponent<ParticleSystem>();
        if(p)
        {
            p.Play();
        }
    }

    public void  Stop()
    {
        ParticleSystem p = this.transform.GetComponent<ParticleSystem>();
        if (p)
        {
            p.Stop();
        }
        this.gameObject.SetActive(false);
    }
}
