/*
 * Caches common component lookups behind properties that hide MonoBehaviour's own members, filling
 * each backing field on first read through ??. It also exposes transform and GameObject values
 * such as position, rotation and layer as shorthand properties. Subclasses override the empty
 * virtual lifecycle and trigger methods to add behaviour.
 */
using UnityEngine;

public class S3MonoBehaviour : MonoBehaviour {

    private Transform _transform;
    /// <summary>
    /// The new modifier only hides the inherited property, so code holding this object as a plain
    /// MonoBehaviour or Component still reads base.transform.
    /// </summary>
    public new Transform transform{
        get{return _transform??(_transform = base.transform);}
    }

    private GameObject _gameObject;
    public new GameObject gameObject{ 
        get {return _gameObject??(_gameObject = base.gameObject);}
    }

    protected Animator _animator;
    public new Animator animator{
        get{return _animator??(_animator = GetComponent<Animator>());}
    }

    private Camera _mainCamera;
    public Camera mainCamera{
        // Camera.main is read once, so a later change of main camera is not seen here.
        get{return _mainCamera??(_mainCamera = Camera.main);}
    }

    private Rigidbody _rigidBody;
    public Rigidbody rigidBody{
        get{ return _rigidBody??(_rigidBody = GetComponent<Rigidbody>());}
    }

    //Position
    public Vector3 position
    {
        get{return transform.position;}
        set{transform.position = value;}
    }

    //Vectors
    public Vector3 forward
    {
        get { return transform.forward; }
        set { transform.forward = value; }
    }
    public Vector3 right {
        get { return transform.right; }
        set { transform.right = value; }
    }
    //Rotations
    public Vector3 eulerAngles
    {
        get { return transform.eulerAngles; }
        set { transform.eulerAngles = value; }
    }

    public Quaternion rotation {
        get { return transform.rotation; }
        set { transform.rotation = value; }
    }

    public int layer
    {
        get { return gameObject.layer; }
        set { gameObject.layer = value; }
    }

    /// <summary>
    /// These hooks are empty so that subclasses can override them and call base without depending
    /// on a parent's work.
    /// </summary>
    protected virtual void Start () {
        /*virtual, nothing to add*/
	}

    protected virtual void Awake () { 
		/*virtual, nothing to add*/
    }

    protected virtual void OnEnable () {
		/*virtual, nothing to add*/
    }

    protected virtual void OnDisable () {
		/*virtual, nothing to add*/
    }

    protected virtual void Update () {
		/*virtual, nothing to add*/
    }

    protected virtual void OnTriggerEnter(Collider c){
        /*virtual, nothing to add*/
    }
}
