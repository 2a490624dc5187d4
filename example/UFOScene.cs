// UFOScene: the saucer-shooting game (UFO* scripts in App/src), built in code.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void UFOScene()
    {
        // UFOGameManage reads the Camera of ZalraVikCamera and of its first child "camera".
        GameObject rig = ArCamera(typeof(Camera));
        Obj("GameData", (Transform)null, typeof(UFOGameData));

        // What a prefab is in Unity: templates under an inactive holder; their copies are active.
        GameObject templates = Inactive(Obj("Templates", (Transform)null));
        GameObject[] saucers = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            saucers[i] = Obj("enemy" + (i + 1), templates, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            saucers[i].tag = "Enemy";
        }
        GameObject bullet = Obj("bullet", templates, typeof(MeshFilter), typeof(MeshRenderer));
        GameObject particle = Obj("particle", templates, typeof(MeshFilter), typeof(MeshRenderer));

        // The game: moves itself under ZalraVikCamera; saucers fly under Enemy, bullets leave
        // from Player/launcher_head's first child.
        GameObject game = Obj("UFOGame", (Transform)null, typeof(AudioSource));
        AudioSource shot = game.GetComponent<AudioSource>();
        shot.clip = Resources.Load<AudioClip>("shot"); // example/Resources/shot.wav
        shot.playOnAwake = false;
        // The muzzle faces back out of the launcher: bullets fly along their own -Z.
        Obj("Muzzle", Obj("launcher_head", Obj("Player", game), typeof(MeshFilter), typeof(MeshRenderer))).transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        GameObject enemies = Obj("Enemy", game);
        UFOGameManage manage = game.AddComponent<UFOGameManage>();
        manage.enemy = saucers;
        manage.enemyParent = enemies.transform;
        manage.bullent = bullet;
        manage.par = particle;
        manage.ZalraVikCamera = rig;

        GameObject canvas = CanvasRoot();
        GameObject status = Obj("Status", canvas, typeof(Text), typeof(Button));
        status.AddComponent<UFOInformation>().EnemyParent = enemies.transform;
    }
}
