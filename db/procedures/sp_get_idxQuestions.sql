SELECT ID, txtValue FROM idxQuestions WHERE ID > @ID ORDER BY ID;
