/*
 * Scrolls a horizontal race track made of a start piece, three link pieces and an end piece
 * leftward at scrollSpeed, and separately schedules each horse's moves from per-stage rank,
 * duration and skill tables. SetStart, called directly or through ReceiveRaceData's JSON, fills
 * those tables, resets the per-horse timers and sets isStart, after which Update moves the pieces
 * each frame. The link pieces rotate through thisTrack, nextTrack and linkTrack. Once the track is
 * near TrackMaxStage, the end piece joins the rotation, and when it reaches x 0 the horses are
 * stopped and scrolling halts.
 */
using UnityEngine;
using DG.Tweening;
using SLua;
using System.Collections.Generic;


[CustomLuaClass]
public class HorseRacingTrackLoop : MonoBehaviour {
	public LuaFunction LinkCallBack;
	public GameObject TrackLink0;
	public GameObject TrackLink1;
	public GameObject TrackLink2;
	public GameObject TrackStart;
	public GameObject TrackEnd;
	public GameObject[] Horse;
	/// <summary>
	/// Counts link swaps in Update, capped at TrackMaxStage. With TrackMaxStage 6, the third swap
	/// (TrackStage 3 = 6-3) places the end piece.
	/// </summary>
	public int TrackStage = 0;
	float trackLink0_width = 0;
	float trackLink1_width = 0;
	float trackLink2_width = 0;
	float trackStart_width = 0;
	float trackEnd_width = 0;
	float scrollSpeed = 500;
	GameObject thisTrack;
	GameObject nextTrack;
	GameObject linkTrack;
	bool prepareEnd = false;
	bool isEnd = false;
	bool isStart= false;

	/// <summary>
	/// Each horse's next row in the stage tables. HorseRankWithStage reads that row and then
	/// advances it. SetStart resizes it to Horse.Length.
	/// </summary>
	public int [] raceStage = new int[5];
	public int raceMaxStage = 6;
	public int TrackMaxStage = 6;
	/// <summary>
	/// Rows are stages and columns are horses, in milliseconds: how long a horse holds a stage
	/// before its next change. SetStart replaces these defaults.
	/// </summary>
	public int[,] onceTime= new int[,] { 
		{3000,3000,3000,3000,3000},
		{3000,3000,3000,3000,3000},
		{3000,3000,3000,3000,3000},
		{3000,3000,3000,3000,3000},
		{3000,3000,3000,3000,3000}};
	public int[,] StageRank= new int[,] { 
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1},
		{1,1,1,1,1}};
	/// <summary>
	/// Any nonzero value, including these -1 defaults, makes HorseRankWithStage pass needSkill as
	/// true.
	/// </summary>
	public int[,] StageSkill= new int[,] { 
		{-1,-1,-1,-1,-1},
		{-1,-1,-1,-1,-1},
		{-1,-1,-1,-1,-1},
		{-1,-1,-1,-1,-1},
		{-1,-1,-1,-1,-1}};
	/// <summary>
	/// The combined absolute span of these two values is split into slots of width eachPos. With
	/// -600 and 200 the span is 800: Start gives 80 per slot, and SetStart, which divides by 9,
	/// gives about 88.9.
	/// </summary>
	public float LocalPosLeft = -600;
	public float LocalPosRight = 200;
	float eachPos = 80;

	/// <summary>
	/// Per-horse countdown in milliseconds to the next HorseRankWithStage call. A horse with no
	/// stages left stays at 100000, so its next call comes 100 seconds later and returns at once.
	/// </summary>
	float[] passTime = new float[]{100000,100000,100000,100000,100000};
	/// <summary>
	/// Previous rank per horse, so that changeRank can be computed as a difference.
	/// </summary>
	int[] lastRank = new int[]{1,1,1,1,1};

	/// <summary>
	/// Lays the pieces end to end with the start piece's left edge at x -640. Each centre equals
	/// the previous centre plus both half widths. For example, a start width of 1280 puts its
	/// centre at 0 and link 0's centre at 640 + w0/2.
	/// </summary>
	void Start(){
		eachPos = (Mathf.Abs (LocalPosLeft) + Mathf.Abs (LocalPosRight))/10;
		thisTrack = TrackLink0;
		nextTrack = TrackLink1;
		linkTrack = TrackLink2;
		trackLink0_width = TrackLink0.GetComponent<RectTransform> ().rect.width;
		trackLink1_width = TrackLink1.GetComponent<RectTransform> ().rect.width;
		trackLink2_width = TrackLink2.GetComponent<RectTransform> ().rect.width;
		trackStart_width = TrackStart.GetComponent<RectTransform> ().rect.width;
		trackEnd_width = TrackEnd.GetComponent<RectTransform> ().rect.width;
		TrackStart.transform.localPosition = new Vector3(trackStart_width/2-640,0,0);
		TrackLink0.transform.localPosition = new Vector3(TrackStart.transform.localPosition.x+trackStart_width/2 + trackLink0_width/2,0,0);
		TrackLink1.transform.localPosition = new Vector3(TrackLink0.transform.localPosition.x+trackLink0_width/2 + trackLink1_width/2,0,0);
		TrackLink2.transform.localPosition = new Vector3(TrackLink1.transform.localPosition.x+trackLink1_width/2 + trackLink2_width/2,0,0);
	}


	void Update () {
		// Horse timers advance before the isEnd and isStart checks, so stage changes keep firing
		// after the track stops. That is when HorseRankWithStage switches to
		// HorsePosChangeWhenEnd.
		for(int i=0;i<Horse.Length;i++){
			passTime[i] -= Time.deltaTime*1000;
			if(passTime[i] <= 0){
				passTime[i] = 100000;
				HorseRankWithStage(i);
			}
		}
		if (isEnd) {
			return;
		}
		if (!isStart) {
			return;
		}
		// In the end phase the start piece is no longer moved; the end piece moves with the links
		// until its centre reaches x 0. Each horse then gets scrollSpeed through ScreenStop, and
		// isEnd freezes scrolling.
		if (prepareEnd) {
			if (TrackEnd.transform.localPosition.x <= 0) {
				for (int i = 0; i < Horse.Length; i++) {
					Horse[i].GetComponent<HorseRacingHorseBehaviour> ().ScreenStop (scrollSpeed);
				}
				isEnd = true;
			} else {
				TrackEnd.transform.localPosition = new Vector3 (TrackEnd.transform.localPosition.x - scrollSpeed * Time.deltaTime, 0, 0);
				TrackLink0.transform.localPosition = new Vector3 (TrackLink0.transform.localPosition.x - scrollSpeed * Time.deltaTime, 0, 0);
				TrackLink1.transform.localPosition = new Vector3 (TrackLink1.transform.localPosition.x - scrollSpeed * Time.deltaTime, 0, 0);
				TrackLink2.transform.localPosition = new Vector3 (TrackLink2.transform.localPosition.x - scrollSpeed * Time.deltaTime, 0, 0);
			}

		} else {
			TrackStart.transform.localPosition = new Vector3(TrackStart.transform.localPosition.x - scrollSpeed*Time.deltaTime,0,0);
			TrackLink0.transform.localPosition = new Vector3(TrackLink0.transform.localPosition.x - scrollSpeed*Time.deltaTime,0,0);
			TrackLink1.transform.localPosition = new Vector3(TrackLink1.transform.localPosition.x - scrollSpeed*Time.deltaTime,0,0);
			TrackLink2.transform.localPosition = new Vector3(TrackLink2.transform.localPosition.x - scrollSpeed*Time.deltaTime,0,0);
		}
		// When thisTrack's centre crosses x 0, the piece behind is refilled. Only the first swap
		// at or past TrackMaxStage-3 places TrackEnd, because SetEnd sets prepareEnd; later swaps
		// keep recycling linkTrack behind nextTrack.
		if(thisTrack.transform.localPosition.x<=0){
			if(TrackStage < TrackMaxStage){
				TrackStage ++;
			}
			Debug.Log("第"+TrackStage+"段开始!");
			if (TrackStage >= TrackMaxStage-3 && !prepareEnd) {
				TrackEnd.transform.localPosition = new Vector3 (nextTrack.transform.localPosition.x + nextTrack.GetComponent<RectTransform>().rect.width / 2 + trackEnd_width / 2, 0, 0);
				SetEnd ();
			} else {
				linkTrack.transform.localPosition = new Vector3(nextTrack.transform.localPosition.x + nextTrack.GetComponent<RectTransform> ().rect.width / 2 + linkTrack.GetComponent<RectTransform> ().rect.width / 2, 0, 0);
			}
			// After rotation, the piece just placed becomes nextTrack, the old nextTrack becomes
			// thisTrack, and the piece that crossed x 0 is the next one to recycle.
			GameObject temp;
			temp = linkTrack;
			linkTrack = thisTrack;
			thisTrack = nextTrack;
			nextTrack = temp;

			// Called into Lua once per swap, after the roles have shifted.
			if(LinkCallBack != null){
				LinkCallBack.call();
			}
		}

		
	}

	/// <summary>
	/// Restarts the horse's countdown with the current stage's duration and passes the horse its
	/// target x (rank × eachPos), the duration in seconds and the rank change. Example: onceTime
	/// 3000 gives the integer (3000+300)/1000 = 3. A last rank of 1 and a new rank of 3 give a
	/// changeRank of 2.
	/// </summary>
	public void HorseRankWithStage(int horseIndex){
		if (raceStage [horseIndex] >= raceMaxStage) {
			return;
		}
		passTime [horseIndex] = onceTime [raceStage [horseIndex], horseIndex];
		float moveTo = StageRank [raceStage [horseIndex], horseIndex] * eachPos;
		bool needSkill = false;
		if (StageSkill [raceStage [horseIndex], horseIndex] != 0) {
			needSkill = true;
		}
		int changeRank = StageRank [raceStage [horseIndex], horseIndex] - lastRank [horseIndex];
		lastRank [horseIndex] = StageRank [raceStage [horseIndex], horseIndex];
		if (Horse [horseIndex] != null) {
			if (isEnd) {
				Horse [horseIndex].GetComponent<HorseRacingHorseBehaviour> ().HorsePosChangeWhenEnd (moveTo, (onceTime [raceStage [horseIndex], horseIndex]+300)/1000, scrollSpeed ,changeRank ,needSkill);
			} else {
				Horse [horseIndex].GetComponent<HorseRacingHorseBehaviour> ().HorsePosChange (moveTo, (onceTime [raceStage [horseIndex], horseIndex]+300)/1000 , changeRank,needSkill);
			}
		}
		if(raceStage[horseIndex] < raceMaxStage){
			raceStage[horseIndex] ++;
		}
	}

	/// <summary>
	/// Puts TrackEnd into the rotation and switches Update into the end phase.
	/// </summary>
	public void SetEnd(){
		linkTrack = TrackEnd;
		prepareEnd = true;
	}

	/// <summary>
	/// The JSON's PhaseInfo list feeds the durations (time), and its RaceInfo list feeds the ranks
	/// (phaseData).
	/// </summary>
	public void ReceiveRaceData(string jsonRaceData){

		BaseData baseData = JsonUtility.FromJson<BaseData>(jsonRaceData);

		SetStart (baseData.data.RaceInfo.PhaseInfo,baseData.data.RaceInfo.RaceInfo,baseData.data.RaceInfo.CameraSpeed,baseData.data.RaceInfo.SkillInfo);

	}

	/// <summary>
	/// This AssetBundle overload is hidden from Lua. Both overloads forward to the horse's own
	/// HorseInit.
	/// </summary>
	[DoNotToLua]
	public void HorseInit(int horseIndex ,AssetBundle ab,string path ,int runCount,int waitIndex,string nickName,string speedPath, int speedCount,LuaFunction endCallFunc){
		Horse [horseIndex].GetComponent<HorseRacingHorseBehaviour>().HorseInit (ab, path,runCount,waitIndex,nickName,speedPath, speedCount, endCallFunc);
	}
	public void HorseInit(int horseIndex ,string path ,int runCount,int waitIndex,string nickName,string speedPath ,int speedCount,LuaFunction endCallFunc){
		Horse [horseIndex].GetComponent<HorseRacingHorseBehaviour>().HorseInit (path,runCount,waitIndex,nickName,speedPath , speedCount, endCallFunc);
	}
	/// <summary>
	/// Copies each list into [stage, horse] tables. Every HorseList needs at least Horse.Length
	/// entries. time needs at least phaseData.Count rows, because raceMaxStage comes from
	/// phaseData.
	/// </summary>
	public void SetStart(List<HorseData> time,List<PhaseData> phaseData ,float speed , List<HorseData> skill){
		scrollSpeed = speed;
		eachPos = (Mathf.Abs (LocalPosLeft) + Mathf.Abs (LocalPosRight))/9;

		StageRank = new int[phaseData.Count,Horse.Length];
		for(int i=0; i<phaseData.Count;i++){
			for(int j=0; j<Horse.Length ;j++){
				StageRank[i,j] = phaseData[i].HorseList[j];
			}
		}

		StageSkill = new int[skill.Count,Horse.Length];
		for(int i=0; i<skill.Count;i++){
			for(int j=0; j<Horse.Length ;j++){
				StageSkill[i,j] = skill[i].HorseList[j];
			}
		}

		raceMaxStage = phaseData.Count;

		onceTime = new int[raceMaxStage,Horse.Length];
		for(int i=0; i<raceMaxStage;i++){
			for(int j=0; j<Horse.Length ;j++){
				onceTime[i,j] = time[i].HorseList[j];
			}
		}

		passTime=new float[Horse.Length];
		for(int i=0;i<Horse.Length;i++){
			passTime [i] = 100000;
		}

		raceStage = new int[Horse.Length];
		for(int i=0;i<Horse.Length;i++){
			raceStage [i] = 0;
		}

		// Zeroed, so the first changeRank equals the first rank. For example, a first rank of 3
		// gives a changeRank of 3.
		lastRank=new int[Horse.Length];



		isStart = true;

		// Each horse starts running and immediately gets its stage 0 target. Null horse slots
		// still go through HorseRankWithStage, so their timers and stages advance.
		for(int i=0;i<Horse.Length;i++){
			if (Horse [i] != null) {
				Horse [i].GetComponent<HorseRacingHorseBehaviour> ().HorseRun ();
			}
			HorseRankWithStage (i);
		}
	}

}
