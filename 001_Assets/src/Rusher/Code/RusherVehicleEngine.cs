using UnityEngine;

/// <summary>
/// Implementación de un motor simulado para un vehículo
/// </summary>
public class RusherVehicleEngine : IRusherVehicleEngine
{
	/// <summary>
	/// Nombre del componente en un vehículo
	/// </summary>
	public static readonly string NAME = "Engine";

	/// <summary>
	/// Variable que permite definir la curva de velocidad por marcha.
	/// Las marchas las separa los keys de la curva de forma que la primera marca en punto
	/// de comienzo de la primera marcha, el segundo key lo hará en el segundo y así hasta
	/// llegar al último que marcará seguido del penúltimo el tope de velocidad del auto.
	/// La cantidad como mínimo debe de ser 2 para que exista sólo una marcha. Entonces la
	/// marcha será el primer key en cero y el key al lado indicará el tope de velocidad que
	/// puede llegar.
	/// Los tiempos (time en Unity) desde el inicio de la marcha y el fin de la marcha, en
	/// esos tiempos se trabaja estos valores son transformados a metros por segundos, la distancia
	/// entre ambos keys indicará que tan grande es una marcha. El eje de los mismos será en km/h.
	/// </summary>
	private AnimationCurve speedByGear;

	/// <summary>
	/// Factor de multiplicacion de la velocidad maxima de los engranes. Esto implica que aumente la velocidad final del vehículo
	/// pero que conserve la aceleracion de la marchas dado que estas no se modifican.
	/// </summary>
	private float speedFactor = 1;

	/// <summary>
	/// Modificador dinámico del pseudo nitro para poder pasar carros y aumentar la velocidad máxima posible.
	/// </summary>
    private float speedFactorMultiplier = 1;

    /// <summary>
    /// Factor del tiempo que tadara en llegar al tope de la marcha a velocidad maxima(pedal al piso).
    /// </summary>
    private float timeFactor = 1;
    
    /// <summary>
	/// Modificador dinamico del pseudo nitro para que tarde mas tiempo en cambiar de marchas.
	/// </summary>
    private float timeFactorMultiplier = 1;

	/// <summary>
	/// La cantidad de marchas que posee el vehículo las determina los key de la curva a lo largo del tiempo de la variable
	/// velocityByGear, siendo esta cantidad la suma de los segmentos de la curva menos dos ya que el primero no se utiliza y
	/// el último su segmento representa el tope máximo de la velocidad del vehículo y no una marcha en sí.
	/// </summary>
	private int gearCount;

	/// <summary>
	/// Marcha actual del vehículo. Se utiliza el 0 como marcha neutral o de reserva (acelera para atrás según la técnologia implementada en este paquete de assets).
	/// Las marchas que pueden ser seleccionadas y utilizas van desde 1 hasta la cantidad total de marchas(gearCount).
	/// </summary>
	private int currentGear;

	/// <summary>
	/// Información de las marchas que posee el vehículo. Indicará cuando arranca y cuando terminala velocidad lineal
	/// en una marcha así como la aceleración, todo ello en metros por segundo.
	/// </summary>
	private GearInfo[] gearInfo;

	/// <summary>
	/// El propietario de estrategia comportamiento(IRusherVehiclePart) que implementa la lógica del manejo del vehículo físico.
	/// </summary>
	private IRusherVehicle ownerVehicle;

    /// <summary>
    /// Factor de dificultad asociado a la velocidad de los vehículos aliados a la IA.
    /// </summary>
    private float difficulty = 1;

	/// <summary>
	/// Valor con el cual se multiplica la concoida machina/hora para escalarlo a metros por segundo.
	/// </summary>
	private static readonly float KPH_TO_MPS = 5f / 18f;

    /// <summary>
	/// Relaciones de la transimisión
	/// </summary>
    private float[] gearRatios = new float[] { 0f, 0.65517247f, 0.71929824f, 0.7642276f, 0.8191489f, 0.8181818f };

	//********************Variables de fuerza******************
	/// <summary>
	/// Variable auxiliar que evita el calculo repetido de la fuerza de frenado en el método FixedUpdate.
	/// </summary>
	private float breakingForce;

	/// <summary>
	/// Variable que entrega el tiempo deseado de frenado llegando a cero km/h de velocidad.
	/// Esta variable debe de ser mayor a cero.
	/// Con este dato y la altura del proferdor del centro de gravedad se define el torque por freno, asumiendo que todos los
	/// frenos funcionan a la par.
	/// </summary>
	private float breakingTime;

	/// <summary>
	/// Variable que define el acelerador que regula la velocidad entre en cero(punto muerto) y el máximo posible) El rango
	/// es desde -1 inclusive que es el máximo de freno a 1 inclusive que es el máximo de aceleración).
	/// </summary>
	private float throttle;

    //**************************************************
	/// <summary>
	/// Control si se utiliza el freno de mano.
	/// </summary>
	private bool handbrake;
	private bool emittingSmoke;
    private ParticleSystem[] smokes;

	#region IRusherVehicleEngine Members
	public IRusherVehicle OwnerVehicle
	{
		get
		{
			return ownerVehicle;
		}

		set
		{
			ownerVehicle = value;
		}
	}

	public string Name
	{
		get
		{
			return NAME;
		}
	}

	public float Throttle
	{
		get
		{
			return throttle;
		}

		set
		{
			// Negative values brake or drive in reverse, positive values accelerate, and anything
			// outside -1..1 is clamped.
			throttle = Mathf.Clamp(value, -1f, 1f);
		}
	}

	public float BreakingTime
	{
		get
		{
			return breakingTime;
		}

		set
		{
			breakingTime = value;
		}
	}

	public AnimationCurve SpeedByGear
	{
		get
		{
			return speedByGear;
		}
		set
		{
			speedByGear = value;
		}
	}

	public float SpeedFactor
	{
		get
		{
			return speedFactor;
		}
		set
		{
			speedFactor = value;
		}
	}

	public float SpeedFactorMultiplier
	{
		get
		{
			// The nitro multiplier fades in with forward speed and reaches full strength at 40
			// m/s. For example, a multiplier of 1.5 at 20 m/s gives 0.5 * 0.5 + 1 = 1.25. At zero
			// speed or in reverse it gives 1. This needs OwnerVehicle to be set.
			return (speedFactorMultiplier - 1) * Mathf.Clamp01(ownerVehicle.SpeedVector.z / 40f) + 1;
		}
		set
		{
            speedFactorMultiplier = value;
		}
	}

    public float TimeFactor
    {
        get
        {
            return timeFactor;
        }
        set
        {
            timeFactor = value;
        }
    }

    public float TimeFactorMultiplier
    {
        get
        {
            // This uses the same forward-speed ramp as SpeedFactorMultiplier, so the full value
            // applies only from 40 m/s.
            return (timeFactorMultiplier - 1) * Mathf.Clamp01(ownerVehicle.SpeedVector.z / 40f) + 1;
        }
        set
        {
            timeFactorMultiplier = value;
        }
    }

	public bool Handbrake
	{
		get
		{
			return handbrake;
		}

		set
		{
			handbrake = value;
            // The smoke reacts at once. Before Initialize the smoke list is null, so only the flag
            // changes.
            EmitSmoke(value);
		}
	}

	public int GearCount
	{
		get
		{
			return gearCount;
		}
	}
	public int CurrentGear
	{
		get
		{
			return currentGear;
		}

		set
		{
			// The gear is clamped to 0..gearCount. Gear 0 is the reverse entry built in
			// Initialize.
			currentGear = value;

			if (currentGear < 0)
			{
				currentGear = 0;
			}

			if (currentGear > gearCount)
			{
				currentGear = gearCount;
			}
		}
	}

	public float CurrentGearTopSpeed
	{
		get
		{
			// This indexes gearInfo, so it is valid only after Initialize.
			return gearInfo[currentGear].topSpeed;
		}
	}

	public float CurrentGearBaseSpeed
	{
		get
		{
			return gearInfo[currentGear].baseSpeed;
		}
	}

	public float TopSpeed
	{
		get
		{
			return gearInfo[gearInfo.Length - 1].topSpeed * speedFactor * difficulty;
		}
	}

	public float MaxSpeed
	{
		get
		{
			// Unlike TopSpeed, this includes the live nitro multiplier, so it grows with forward
			// speed.
			return (gearInfo[gearInfo.Length - 1].topSpeed * (speedFactor * this.SpeedFactorMultiplier * difficulty));
		}
	}

    public float Difficulty
    {
        get
        {
            return difficulty;
        }
        set
        {
            difficulty = value;
        }
    }

	public float GetRPM(float idleRPM, float maxRPM)
	{
		// In gear 0 the engine reports 0 RPM whatever the speed.
		if (currentGear == 0)
		{
			return 0;
		}

        // The ratio table has six entries, so RPM is only defined for gears 1 to 6.
        var gearRatio = gearRatios[currentGear - 1];
		// Gear 1 starts from 0, because gearInfo[0] is the reverse entry with its speeds swapped.
		var minSpeedInGear = currentGear == 1 ? 0 : gearInfo[currentGear - 1].topSpeed;
		var maxSpeedInGear = CurrentGearTopSpeed;
		// Above the gear's top speed (with nitro, for instance) the band is widened by 5 m/s, so k
		// stays below 1.
		if(maxSpeedInGear < ownerVehicle.Speed){
            maxSpeedInGear = ownerVehicle.Speed + 5f;
		}

		// k is the fraction of the gear's speed band already covered. When airborne, k is forced
		// to 1 so the engine revs to the top. Below the band's lower bound, k is negative.
		var k = ownerVehicle.IsAnyWheelGrounded ? (ownerVehicle.Speed - minSpeedInGear) / (maxSpeedInGear - minSpeedInGear) : 1.0f;
        // This is the per-gear floor above idle: ratio^(gear+1) * 0.8 * maxRPM. In gear 1 that is
        // 0.655^2 * 0.8 ≈ 0.34 of maxRPM, about 2400 for a maxRPM of 7000.
        var i = gearRatio * Mathf.Pow(gearRatio, currentGear) * 0.8f * maxRPM;

        // With nitro active, the interpolation aims at 1.3 * maxRPM but is capped at maxRPM, so
        // the cap is reached earlier in the band.
        return Mathf.Min((maxRPM * (speedFactorMultiplier > 1 ? 1.3f : 1.0f) - idleRPM - i) * k + i + idleRPM, maxRPM);
	}

	public GearInfo GetGearInfo(int gearIndex)
	{
		// An index outside 0..gearInfo.Length-1 returns null instead of throwing.
		if (gearIndex < gearInfo.Length && gearIndex >= 0)
		{
			return gearInfo[gearIndex];
		}

		return null;
	}

	/// <summary>
	/// Convierte la curva de velocidad de marchas en información que utilizará el vehículo para poder moverse según esas marchas, donde siempre se inicia
	/// desde punto muerto pasando por todas las marchas hasta llegar a la velocidad máxima del vehículo.
	/// </summary>
	public void Initialize()
	{
		throttle = 0;
		// This is the force that stops the car from 100 km/h in breakingTime seconds. For example,
		// mass 1000 and time 2 give 27.78 / 2 * 1000 ≈ 13889 N. breakingTime must be set and
		// greater than zero before this runs.
		breakingForce = ownerVehicle.Rigidbody.mass * ((100f * KPH_TO_MPS) / breakingTime);
		// N curve keys give N-1 segments. Segment 0 becomes reverse and the rest become gears
		// 1..N-2, so at least 2 keys are required.
		gearCount = speedByGear.keys.Length - 2;
		currentGear = 0;
		gearInfo = new GearInfo[gearCount + 1];

		for (int i = 0; i < gearCount + 1; i++)
		{
			Keyframe keyframeStart = this.speedByGear.keys[i];
			Keyframe keyframeEnd = this.speedByGear.keys[i + 1];

			var gear = new GearInfo();

			// Curve values are km/h. They are scaled by difficulty and turned into m/s, so 100
			// km/h becomes 27.78 m/s.
			gear.baseSpeed = keyframeStart.value * difficulty * KPH_TO_MPS;
			gear.topSpeed = keyframeEnd.value * difficulty * KPH_TO_MPS;
			// This is the speed gained over the key time span. For example, 0 to 100 km/h over 5 s
			// with both factors at 1 gives 5.56 m/s². Two keys at the same time would divide by
			// zero.
			gear.acc = ((gear.topSpeed - gear.baseSpeed) * speedFactor) / ((keyframeEnd.time - keyframeStart.time) * timeFactor);

			gearInfo[i] = gear;
		}

		// Segment 0 is turned into reverse: its acceleration is negated and its base and top
		// speeds are swapped.
		var reverseGear = this.gearInfo[0];
		reverseGear.acc *= -1;

		var topSpeed = reverseGear.topSpeed;
		reverseGear.topSpeed = reverseGear.baseSpeed;
		reverseGear.baseSpeed = topSpeed;
        this.gearInfo[0] = reverseGear;

        // The smoke systems are gathered only here, so EmitSmoke does nothing before Initialize.
        this.smokes = ownerVehicle.Transform.GetComponentsInChildren<ParticleSystem>();
	}
    public void Deinitialize(){
    }

    public void Update()
    {
    }

    public void FixedUpdate()
    {
        // Se ejecuta cada paso de física
        //Si la cámara no se esta mostrando no se trabaja nada de esto
        if (ownerVehicle.IsVisible)
        {
            // Se toma la información de la marcha actual
            GearInfo gearInfo = this.gearInfo[currentGear];

            // This is the signed forward speed in the vehicle's local frame. A negative value
            // means the car is rolling backwards.
            float speedMagnitude = ownerVehicle.SpeedVector.z;
            float speedFactor = this.speedFactor * this.SpeedFactorMultiplier;

            // Si la velocidad para donde se dirigen las ruedas es la misma dirección que apunta el acelerador y su magnitud es mayor o igual a la
            // velocidad tope de la marcha entonces no se le aplica fuerza porque estaríamos sobrepasando la velocidad máxima de la marcha.
            // Además si el acelerador es cero(neutral) tampoco se aplica fuerza.
            if (Mathf.Sign(speedMagnitude) == Mathf.Sign(throttle) && Mathf.Abs(speedMagnitude) > gearInfo.topSpeed * speedFactor || throttle == 0)
            {
                // Returning here also skips the smoke and drift update, so that state holds while
                // coasting or above the gear's top speed.
                return;
            }

            float wheelForce = 0;

            var timeFactor = this.timeFactor * this.TimeFactorMultiplier;
            // Si el acelerador y la velocidad apuntan en la misma dirección o el acelerador apunta en la dirección en frenado quiere decir que se quiere ir hacia donde lo vamos llevando
            if (throttle > 0 && speedMagnitude >= 0 ||
                throttle < 0 && speedMagnitude <= 0)
            {
                // Se calcula la fuerza a repartir a ambas ruedas traseras
                float force = ownerVehicle.Rigidbody.mass * gearInfo.acc * throttle * speedFactor / timeFactor;

                // Se divide a la mitad la fuerza porque se aplica solo a las ruedas de atras, es la simulación de que el vehículo es de traccion trasera
                wheelForce = force * 0.5f;
            }
            else
            { // Si el acelerador al lado contrario o esta en cero partimos que no quiere ir hacía donde lo vamos llevando entonces le aplicamos la fuerza de frenado
                // el signo indica la dirección en que lo queremos poner lento.
                wheelForce = Mathf.Sign(speedMagnitude) * -breakingForce;
            }

            // Only the rear wheels are driven or braked, and each gets half the force.
            this.ApplyWheelForce(ownerVehicle.RearLeftWheel, wheelForce);
            this.ApplyWheelForce(ownerVehicle.RearRightWheel, wheelForce);

            // Smoke shows while the handbrake is held, or for a human driver launching at full
            // throttle, moving forward above 1.3 m/s and below 60 km/h.
            var emitSmoke = handbrake || (throttle == 1 && ownerVehicle.SpeedVector.z > 1.3f && ownerVehicle.Speed < 60 / Constants.MS_TO_KMS && ownerVehicle.IsHuman);

            if(emittingSmoke != emitSmoke)
            {
                emittingSmoke = emitSmoke;
                this.EmitSmoke(emittingSmoke);
                // A drift start is announced only for handbrake smoke. A launch-smoke start sends
                // no event, but every stop does.
                if(this.handbrake || !emittingSmoke)
                EventBus.Instance.Dispacth(this.ownerVehicle, new DriftEvent(emittingSmoke));
            }
        }
    }

    #endregion IRusherVehicleEngine Members

    #region IRusherVehiclePart Members

    public void OnGUI()
    {
    }

	public void DrawGizmos()
	{
	}

	#endregion IRusherVehiclePart Members

	#region Private Members

	private void ApplyWheelForce(WheelInfo wheelInfo, float force)
	{
	    // A wheel off the ground gets no force. Force is applied along the car's forward axis at
	    // the wheel, so uneven grip turns the body.
	    if(wheelInfo.IsGrounded)
        ownerVehicle.Rigidbody.AddForceAtPosition(ownerVehicle.Transform.forward * force, wheelInfo.transform.position);
	}
    private void EmitSmoke(bool emit)
    {
        // The list is null until Initialize has run.
        if(this.smokes != null){
            foreach(var smoke in this.smokes){
                if (emit)
                {
                    smoke.Play();
                }
                else
                {
                    smoke.Stop();
                }
            }
        }
    }
	#endregion Private Members

	#region EventHandlers
    private void OnDeadEvent(object source, DeadEvent e)
	{
	}

	#endregion EventHandlers

	#region Inner Classes
	public class GearInfo
	{
		/// <summary>
		/// Velocidad tope
		/// </summary>
		public float topSpeed;

		/// <summary>
		/// Velocidad base o de comienzo.
		/// </summary>
		public float baseSpeed;

		/// <summary>
		/// Aceleración
		/// </summary>
		public float acc;
	}
	#endregion Inner Classes
}
