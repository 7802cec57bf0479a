/*
 * Shows the end-of-match ranking. On enable the master client closes the room, state is reset and
 * a coroutine starts; after two seconds it stores the local player's score under key 0 and sends
 * it on. OnPlayerScore stores each score event from another player under keys 1, 2 and so on. The
 * coroutine then waits until one score per other room member has arrived, sorts the entries and
 * sets calculated, which switches OnGUI from a waiting message to the table and the next-match
 * countdown.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;

using UnityEngine;

public class SendAndReceiveOfWinner : MonoBehaviour
{
    /// <summary>
    /// Highest score received from other players; it starts at 0 and is compared with the local
    /// score once sorting ends.
    /// </summary>
    private int best;

    private bool calculated;
	public int receivedFrom = 0;
    /// <summary>
    /// Next key for a remote player's score; key 0 is kept for the local player, so counting starts
    /// at 1.
    /// </summary>
    private int rank = 1;
	public string notCalculatedString = "Calculando Pontuacao";

    /// <summary>
    /// Keys stay contiguous from 0 to Count - 1, which the sort and the OnGUI loop rely on when
    /// they index by position.
    /// </summary>
    public Dictionary<int, PlayerScore> players;

	public GUIStyle mynamestyle;
	public GUIStyle mynamestylescore;
	public GUIStyle othersstyle;
	public GUIStyle othersstylescore;
	public GUIStyle areaStyle;
	public GUIStyle titulo;
	public GUIStyle playerVerticalArea; 

	public Texture background;

    private ReconnectIn5Secs reconec;

    /// <summary>
    /// Every field is reset here, so nothing from an earlier enable carries into this ranking.
    /// </summary>
    private void OnEnable()
    {
		if(PhotonNetwork.isMasterClient == true)
		{
			PhotonNetwork.room.open = false;
		}
		receivedFrom = 0;
        calculated = false;
		
        reconec = GetComponent<ReconnectIn5Secs>();

        players = new Dictionary<int, PlayerScore>();

        best = 0;
		rank = 1;



        StartCoroutine(calculatingWinner());
        
    }

    private IEnumerator calculatingWinner()
    {
        yield return new WaitForSeconds(2f);

        players[0] = new PlayerScore();
        players[0].id = PhotonNetwork.player.ID;
        players[0].deaths = PlayerController.instance.myCurrentDeaths;
        players[0].score = PlayerController.instance.myCurrentScore;
        players[0].name = AbstractActionClient.instance.getPlayerName(PhotonNetwork.player.ID);
        // Sent with the same score and deaths that were just stored under key 0.
        AbstractActionClient.instance.sendPlayerScore(PlayerController.instance.myCurrentScore, PlayerController.instance.myCurrentDeaths);



        

		// Yields one frame per check. With four players in the room, it waits for three received
		// scores.
		while(receivedFrom < PhotonNetwork.room.playerCount - 1)
        {
			yield return 0;
		}

			// No yield happens from here to the end, so OnGUI never sees a half-sorted list.
			calculated = true;
			// Compares each slot with every later slot and swaps when the later one ranks higher:
			// more score, or equal score with fewer deaths. For example, 10 kills and 3 deaths at
			// i against 10 kills and 1 death at j swaps them.
			for(int i = 0; i < players.Count; i++){
				for(int j = i+1; j < players.Count; j++){
					
					if((players[i].score < players[j].score) || 
					   (players[i].score == players[j].score && players[i].deaths > players[j].deaths)){
						PlayerScore tmp = new PlayerScore();
						tmp.score = players[j].score;
						tmp.id = players[j].id;
						tmp.name =players[j].name;
						tmp.deaths = players[j].deaths;
						players[j] = players[i];
						players[i] = tmp;
					}
				}
			}
			
			
        // The check uses >=, so a tie with the best remote score also takes 5 seconds off the
        // countdown.
        if (best <= PlayerController.instance.myCurrentScore)
        {
            reconec.leftTime -= 5f;
        }
    }

    private void OnPlayerScore(ActionClientEvent evento)
    {
        // Events from the local player are skipped, as are events arriving after the ranking is
        // calculated.
        if (!calculated && evento.senderId != PhotonNetwork.player.ID)
        {
            // The content must be a Hashtable holding boxed ints under "s" and "d", or these casts
            // throw.
            ExitGames.Client.Photon.Hashtable ht = (ExitGames.Client.Photon.Hashtable)evento.content;

            int currentScore = (int)ht["s"];

            int currentDeaths = (int)ht["d"];

            if (currentScore > best)
            {
                best = currentScore;
            }

            players[rank] = new PlayerScore();
            players[rank].score = currentScore;
            players[rank].deaths = currentDeaths;
            players[rank].name = AbstractActionClient.instance.getPlayerName(evento.senderId);
            // rank is only advanced here, after every field of the new entry has been set.
            players[rank++].id = evento.senderId;


			receivedFrom ++;


        }
    }

// isso aqui não afeta a conexão, faz parecer que afeta, mas eu coloquei faltando X segundos, quero dizer que
// faltarão mais que o valor mostrado pode ser menos, se a variavel reconec.leftTime isso acontece pois qundo calcula a pontuação ele diminui mais 5 segundos no fim
    private void OnGUI()
    {
		// The title style is reset on every call because the end of this method changes its font
		// size.
		titulo.fontSize = 30;
		titulo.normal.textColor = Color.white;
		titulo.alignment = TextAnchor.MiddleCenter;
		
		if(calculated) {
			GUILayout.BeginArea(new Rect(75, 40, Screen.width - 150, Screen.height - 80), areaStyle);
			
			// At a width of 1280, tam is 1045, giving header columns of about 475 and 287. The row
			// columns below use 15 fewer pixels.
			float tam = Screen.width - (9 * 15)- 100;
			
			
			float nameWidth = tam * 0.455f;
			float scoreWidth = tam * 0.275f;
			float deathWidth = tam * 0.275f;
			
			float tam2 = Screen.width - (9 * 15) - 105 - 10;
			
			
			float nameWidth1 = tam2 * 0.455f;
			float scoreWidth1 = tam2 * 0.275f;
			float deathWidth1 = tam2 * 0.275f;
			
			
			
			GUILayout.Box("Ranking", titulo);
			GUILayout.BeginVertical();
			
			GUILayout.BeginHorizontal();
			
				// Copies keep the header's smaller font and padding off the styles used for the
				// rows.
				GUIStyle smallnamestyle = new GUIStyle(othersstyle);
			smallnamestyle.padding.bottom = 10;
			smallnamestyle.fontSize = 16;
				smallnamestyle.margin.left = 15;
				GUIStyle smallscorestyle = new GUIStyle(othersstylescore);
				smallscorestyle.padding.bottom = 10;
				smallscorestyle.fontSize = 16;
			GUILayout.Box("Nickname", smallnamestyle, GUILayout.Width (nameWidth));
				GUILayout.Box("Killed", smallscorestyle, GUILayout.Width (scoreWidth));
				GUILayout.Box("Deaths", smallscorestyle, GUILayout.Width (deathWidth));
			
			GUILayout.EndHorizontal();
			
			
			GUILayout.BeginVertical(playerVerticalArea, GUILayout.Height(Screen.height - 220));
			for(int i = 0 ; i < players.Count; i++) {
				PlayerScore tmp = players[i];
				
				GUILayout.BeginHorizontal();
				
				
				
					// The local player's row is drawn with its own styles.
					if(tmp.id != PhotonNetwork.player.ID){
						GUILayout.Box (tmp.name, othersstyle, GUILayout.Width (nameWidth1));
						GUILayout.Box(tmp.score.ToString(), othersstylescore, GUILayout.Width (scoreWidth1));
						GUILayout.Box(tmp.deaths.ToString(), othersstylescore, GUILayout.Width (deathWidth1));
					}
					else {
						GUILayout.Box (tmp.name, mynamestyle, GUILayout.Width (nameWidth1));
						GUILayout.Box(tmp.score.ToString(), mynamestylescore, GUILayout.Width (scoreWidth1));
						GUILayout.Box(tmp.deaths.ToString(), mynamestylescore, GUILayout.Width (deathWidth1));
					}
					
					GUILayout.EndHorizontal();
			}
			
			GUILayout.EndVertical();
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
			
			
			titulo.fontSize = 16;
			GUI.Box(new Rect(75, Screen.height - 90, Screen.width - 150, 40), "NEXT MATCH AT " + reconec.leftTime, titulo);
		}else{
			// An empty area draws only the background, with the waiting text placed over it 5
			// pixels higher.
			titulo.fontSize = 20;
			GUILayout.BeginArea(new Rect(75, Screen.height/2 - 50, Screen.width - 150, 100), areaStyle);
			GUILayout.EndArea();
			GUI.Box(new Rect(75, Screen.height/2 - 55, Screen.width - 150, 100), notCalculatedString, titulo);
		}
        
    }

}
