SELECT ID, txtValue FROM idxAnswers WHERE ID > @ID ORDER BY ID;
