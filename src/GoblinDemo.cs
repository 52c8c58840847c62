/*
 * Drives a goblin model demo: dragging with the left mouse button turns T, an optional spin turns
 * it continuously, public methods play animator states, and RandomEquip shows one random armour,
 * weapon and helmet with random body and equipment textures. ResetEquip hides all gear and
 * restores the first textures at start and on quit.
 */
using UnityEngine;

public class GoblinDemo : MonoBehaviour {
    public float speed = 10;
    public float size = 1;
    public Transform T;
    int curmat = 0;
    int CurWeapon = 0;
    bool spin = false;
    Camera cam;
    public Animator anim;

    [SerializeField]
    Material GoblinMat;
    [SerializeField]
    Material EquipMat;
    [SerializeField]
    Texture[] GoblinTexture;
    [SerializeField]
    Texture[] EquipTexture;
    [SerializeField]
    GameObject[] Weapons;
    [SerializeField]
    GameObject Shield;
    [SerializeField]
    GameObject[] Armours;
    [SerializeField]
    GameObject[] Helmet;


    #region init
    void Start() {
        ResetEquip();
        cam = Camera.main;
        spin = false;
        transform.localScale = new Vector3(size, size, size);
        // The anim field is replaced here by the first Animator on this object or its children.
        anim = GetComponentInChildren<Animator>();

	}

    #endregion

    #region UI
    public void Spin() {
        spin = !spin;
        T.eulerAngles = Vector3.zero;
    }

    public void ChangeMat() {
        
    }
    #endregion

    #region animControl
    public void Idle() {
        anim.CrossFade("idle", 0.2f);
    }

    public void CombatIdle() {
        anim.Play("combat_idle");
    }

    public void Walk() {
        anim.CrossFade("walk", 0.2f);
    }

    public void Run() {
        anim.CrossFade("run", 0.2f);
    }

    public void Hit() {
        anim.Play("Hit");
    }

    public void Activate() {
        anim.Play("activate");
    }

    public void Atk() {
        // Weapon index 0 always uses attack value 3; other weapons pick 0, 1 or 2, since the
        // integer Random.Range excludes its upper bound.
        if (CurWeapon == 0) {
            anim.SetFloat("atk", 3);
        } else {
            anim.SetFloat("atk", Random.Range(0, 3));
        }
        anim.Play("attack");
    }

    public void die() {
        anim.Play("Death");
    }

    #endregion

    void Update() {
        if (Input.GetMouseButton(0)) {
            // Each unit of horizontal mouse movement turns T by -2 degrees about its y axis.
            T.eulerAngles = new Vector3(T.eulerAngles.x, T.eulerAngles.y + Input.GetAxis("Mouse X") * -2f, T.eulerAngles.z);
        }
        if (!spin)
            return;

        // Spin turns T by speed degrees per second of scaled time.
        T.eulerAngles = new Vector3(T.eulerAngles.x, T.eulerAngles.y + speed * Time.deltaTime, T.eulerAngles.z);
    }

    #region equip
    void ResetEquip() {
        for (int a = 0; a < Armours.Length; a++) {
            Armours[a].SetActive(false);
        }
        for (int w = 0; w < Weapons.Length; w++) {
            Weapons[w].SetActive(false);
        }
        for (int h = 0; h < Helmet.Length; h++) {
            Helmet[h].SetActive(false);
        }

        Shield.SetActive(false);
        GoblinMat.mainTexture = GoblinTexture[0];
        EquipMat.mainTexture = EquipTexture[0];
    }

    public void RandomEquip() {
        ResetEquip();

        int Rarmour = Random.Range(0, Armours.Length);
        int Rweap = Random.Range(0, Weapons.Length);
        int Rhead = Random.Range(0, Helmet.Length);
        int Rbodytex = Random.Range(0, GoblinTexture.Length);
        int Requiptex = Random.Range(0, EquipTexture.Length);

        // Each gear array needs at least one entry; with an empty array Random.Range returns 0 and
        // the index fails.
        Armours[Rarmour].SetActive(true);
        Weapons[Rweap].SetActive(true);
        Helmet[Rhead].SetActive(true);

        CurWeapon = Rweap;
        anim.SetFloat("CurWeapon", CurWeapon);
        // Random.Range(0, 50) gives 0 to 49 and 29 of those exceed 20, so a weapon other than
        // index 0 gets a shield 58% of the time.
        if (CurWeapon != 0 && Random.Range(0, 50) > 20)
            Shield.SetActive(true);


        GoblinMat.mainTexture = GoblinTexture[Rbodytex];
        EquipMat.mainTexture = EquipTexture[Requiptex];
    }


    private void OnApplicationQuit() {
        // Resetting here leaves the shared material assets on their first textures when play
        // stops.
        ResetEquip();
    }
    #endregion
}
